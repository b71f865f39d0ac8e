using System;
using System.Windows.Input;

namespace Sytanex.TORTEDOR.Services.ShortcutKeys
{
    /// <summary>
    /// The key of a shortcut, pressed with Ctrl.
    /// </summary>
    public class ShortcutKey
    {
        public ShortcutKey(string keyName)
        {
            InputKey = (Key)Enum.Parse(typeof(Key), keyName);
        }

        public Key InputKey { get; }
    }
}
