/*
 * Wraps a short-format DateTimePicker as a date input. Date reads and writes the picker's value,
 * each value change raises DataChanged, and DateMin maps the picker's lowest allowed date to null
 * and back.
 */
using System;
using System.Windows.Forms;
using AvControl.Templates;

namespace AvForm
{
    /// <summary>
    /// Saisie d'une date, bornée par DateMin
    /// </summary>
    public class AvDate : AvTemplate
    {
        private readonly DateTimePicker _Date = new DateTimePicker { Dock = DockStyle.Fill, Format = DateTimePickerFormat.Short };

        public AvDate()
        {
            Controls.Add(_Date);
            Height = _Date.Height;
            _Date.ValueChanged += delegate { OnDataChanged(); };
        }

        public DateTime Date
        {
            get { return _Date.Value; }
            set { _Date.Value = value; }
        }

        public DateTime? DateMin
        {
            // A lower bound equal to DateTimePicker.MinimumDateTime is reported as null, so
            // setting null removes the bound.
            get { return _Date.MinDate == DateTimePicker.MinimumDateTime ? (DateTime?)null : _Date.MinDate; }
            set { _Date.MinDate = value ?? DateTimePicker.MinimumDateTime; }
        }
    }
}
