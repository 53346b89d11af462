using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    /// <summary>
    /// Interaction logic for HardConstraints.xaml
    /// </summary>
    public partial class HardConstraints : Window
    {
        public HardConstraints()
        {
            this.InitializeComponent();
        }

    }
}
