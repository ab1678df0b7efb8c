/*
 * The About tab: the program's name and version, read from its assembly.
 */
using System.Reflection;
using System.Windows.Controls;

namespace Dragon
{
    public partial class AboutPage : UserControl
    {
        public AboutPage()
        {
            InitializeComponent();
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            txtName.Text = assemblyName.Name;
            txtVersion.Text = Properties.Resources.strVersion + " " + assemblyName.Version;
        }
    }
}
