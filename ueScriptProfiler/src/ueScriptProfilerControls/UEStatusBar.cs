using System.Windows.Forms;
using System.Drawing;

namespace ueScriptProfilerControls
{
    /** Extends a statusbar with controls */
    public class UEStatusBar : StatusBar
    {
        public ProgressBar LoadingProgressBar;

        /**
         * Constructor, inits controls
         */
        public UEStatusBar()
        {
            LoadingProgressBar = new ProgressBar();
            // Step of 1 lets callers advance the bar one unit per PerformStep call.
            LoadingProgressBar.Step = 1;
            LoadingProgressBar.Visible = false;
            Controls.Add(LoadingProgressBar);
        }

        /**
         * Shows and positions the progress bar in the status bar
         * InShow - If true, shows progress bar. If false, hides it
         */
        public void ShowProgress(bool InShow)
        {
            // Panels are shown only while loading; otherwise the bar would sit over a single-text
            // status bar.
            ShowPanels = InShow;

            if (InShow)
            {
                // Requires at least two panels; fewer throws when showing.
                StatusBarPanel FilePanel = Panels[0];
                StatusBarPanel ProgressPanel = Panels[1];
                // Places the bar right after the first panel, assuming that panel starts at the
                // left edge.
                LoadingProgressBar.Location = new Point(FilePanel.Width, LoadingProgressBar.Location.Y);
                LoadingProgressBar.Width = ProgressPanel.Width;
            }

            LoadingProgressBar.Visible = InShow;

        }
    }
}
