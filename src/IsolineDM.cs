/*
 * Holds one dose isoline: colour, units and a nullable value. Only a change of Value raises
 * PropertyChanged, and IsolineSetupDM uses that event to reorder its list.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.ComponentModel;

namespace DM
{
	public class IsolineDM : IIsolineDM, INotifyPropertyChanged
	{
		public Color Color { get; set; }

		public DoseUnits Units { get; set; }

		public double? Value
		{
			get { return mValue; }

			set
			{
				if(mValue != value)
				{
					mValue = value;
					// CallerMemberName fills in "Value".
					NotifyPropertyChanged();
				}
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private double? mValue;
	}
}
