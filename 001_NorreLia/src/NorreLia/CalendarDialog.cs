using System;
using System.Windows.Forms;

namespace NorreLia
{
    /// <summary>
    /// Lets the user pick one date from a calendar; the condition editor uses it for date
    /// parameters.
    /// </summary>
    public partial class CalendarDialog : Form
    {
        public CalendarDialog()
        {
            InitializeComponent();
            GUITools.LocalizeControl(this);
        }

        /// <summary>
        /// The date picked in the calendar.
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return monthCalendar.SelectionStart.Date;
            }
        }
    }
}
