// Stand-in for the host application's CSS kit (TELTATRO.CssKit): a link to a stylesheet file.
using TELTATRO.CoreKit;

namespace TELTATRO.CssKit
{
    public class CssStylesheetLink
    {
        public CssStylesheetLink(IUrl link)
        {
            Link = link;
        }

        public IUrl Link { get; private set; }
    }
}
