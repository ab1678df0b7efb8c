/*
 * Displays one network adapter's details. Each property setter stores the value in its backing
 * field and copies it at once into a named element of the control. The getter returns the last
 * value set, not what the element currently shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dragon
{
    public partial class UIAdapInfo : UserControl
    {
        public UIAdapInfo()
        {
            this.InitializeComponent();
        }

        private System.Windows.Media.Brush _recAdpColor;
        /// <summary>
        /// The brush fills the recAdpColor shape; setting null leaves the shape unfilled.
        /// </summary>
        public Brush RecAdpColor
        {
            get { return _recAdpColor; }
            set { _recAdpColor = value; recAdpColor.Fill = _recAdpColor; }
        }

        private string _adapterName;
        public string AdapterName
        {
            get { return _adapterName; }
            set
            {
                _adapterName = value;
                txtAdpName.Text = _adapterName;
                // Names over 40 characters drop to font size 10; a shorter name gets the inherited
                // size back. The value must not be null.
                if (_adapterName.Length > 40)
                {
                    txtAdpName.FontSize = 10;
                }
                else
                {
                    txtAdpName.ClearValue(TextBlock.FontSizeProperty);
                }
            }
        }

        /// <summary>
        /// The IP and MAC strings are shown exactly as given, with no format check or conversion.
        /// </summary>
        private string _ipAddr;
        public string IPAddr
        {
            get { return _ipAddr; }
            set { _ipAddr = value; txtIPAddr.Text = _ipAddr; }
        }

        private string _macAddr;
        public string MacAddr
        {
            get { return _macAddr; }
            set { _macAddr = value; txtMACAddr.Text = _macAddr; }
        }

        /// <summary>
        /// Speed is plain text rather than a number, so any unit or rounding must already be in the
        /// string the caller passes.
        /// </summary>
        private string _speed;
        public string Speed
        {
            get { return _speed; }
            set { _speed = value; txtSpeed.Text = _speed; }
        }

        /// <summary>
        /// The status string also goes to the element unchanged; the control itself gives no visual
        /// cue for connected or disconnected.
        /// </summary>
        private string _connectStatus;
        public string ConnectStatus
        {
            get { return _connectStatus; }
            set { _connectStatus = value; txtStatus.Text = _connectStatus; }
        }
    }
}
