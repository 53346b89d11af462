namespace Renderers
{
    /// <summary>
    /// Interaction logic for ScorecardUserControl.xaml
    /// </summary>
    public partial class ScorecardUserControl
    {
        public ScorecardUserControl()
        {
            InitializeComponent();
            // Each instance gets its own random Uid, so no two scorecard controls share one.
            Uid = System.Guid.NewGuid().ToString();
        }
    }
}
