// Stand-in for the maker's Axis.UI help viewer: what the help dialog shows.
namespace Axis.UI.Controls.HelpViewer
{
    using System;

    public class HelpDialogParameters
    {
        public HelpDialogParameters(Uri helpPage, string helpDirectory, string contentsFile, string title)
        {
            HelpPage = helpPage;
            HelpDirectory = helpDirectory;
            ContentsFile = contentsFile;
            Title = title;
        }

        public Uri HelpPage { get; }

        public string HelpDirectory { get; }

        public string ContentsFile { get; }

        public string Title { get; }
    }
}
