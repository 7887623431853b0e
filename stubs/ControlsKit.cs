// Stand-in for the host application's controls kit (TELTATRO.ControlsKit): its string helpers.
namespace TELTATRO.ControlsKit
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }
    }
}
