using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// The number and type a notes window is open for; equal when both are.
    /// </summary>
    public class NoteEntityInfo
    {
        public NoteEntityInfo(string id, NotesTypes type)
        {
            ID = id;
            Type = type;
        }

        public string ID { get; }

        public NotesTypes Type { get; }

        public override bool Equals(object obj)
        {
            var other = obj as NoteEntityInfo;
            return other != null && other.ID == ID && other.Type == Type;
        }

        public override int GetHashCode()
        {
            return (ID ?? string.Empty).GetHashCode() ^ Type.GetHashCode();
        }
    }
}
