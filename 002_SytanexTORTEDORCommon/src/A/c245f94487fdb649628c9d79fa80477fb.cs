// Stand-in for the program's string-hiding class. It decodes nothing: each number gives back its own
// decimal text, so every name registered through it stays unique.
namespace A
{
    public static class c245f94487fdb649628c9d79fa80477fb
    {
        public static string c6500f18ff5e919ad6da624340ead9af7(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
