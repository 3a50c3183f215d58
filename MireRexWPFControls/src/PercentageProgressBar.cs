/*
 * Builds a Grid that stacks a ProgressBar and a centred TextBlock in one cell. It keeps the text
 * equal to the bar's progress as a whole percentage. UpdatePercentage redoes the text whenever the
 * bar's Value changes and whenever Maximum is set through this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.WPF.Controls
{
    /// <summary>
    /// A progress bar that shows its progress as a percentage over the bar.
    /// </summary>
    public class PercentageProgressBar : Grid
    {
        #region Private Members

        private ProgressBar _progressBar = null;
        private TextBlock _percentage = null;

        #endregion

        #region Constructors

        public PercentageProgressBar()
        {
            this._progressBar = new ProgressBar();
            this._percentage = new TextBlock();
            this._percentage.HorizontalAlignment = HorizontalAlignment.Center;
            this._percentage.VerticalAlignment = VerticalAlignment.Center;
            // Grid draws later children on top, so adding the TextBlock after the bar puts the
            // percentage over it.
            this.Children.Add(this._progressBar);
            this.Children.Add(this._percentage);
            // ValueChanged fires only when Value actually changes, which covers sets through Value
            // below. The call after it shows "0 %" at once, from the ProgressBar's defaults.
            this._progressBar.ValueChanged += (sender, e) => this.UpdatePercentage();
            this.UpdatePercentage();
        }

        #endregion

        #region Properties

        public double Maximum
        {
            get { return this._progressBar.Maximum; }
            set
            {
                // A new Maximum alone may leave Value unchanged, and then ValueChanged never
                // fires, so the text is redone here.
                this._progressBar.Maximum = value;
                this.UpdatePercentage();
            }
        }

        public double Value
        {
            get { return this._progressBar.Value; }
            // No UpdatePercentage call here, because the ValueChanged handler added in the
            // constructor redoes the text.
            set { this._progressBar.Value = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows Value between Minimum and Maximum as a whole percentage; 0 % while Maximum is the
        /// minimum.
        /// </summary>
        private void UpdatePercentage()
        {
            double range = this._progressBar.Maximum - this._progressBar.Minimum;

            // For example, Minimum 0, Maximum 8 and Value 3 give 100 × 3 / 8 = 37.5, which the 0
            // format rounds to "38 %". A range of 0 or less gives "0 %" instead of dividing by
            // zero.
            this._percentage.Text = String.Format("{0:0} %", (range > 0) ? 100 * (this._progressBar.Value - this._progressBar.Minimum) / range : 0);
        }

        #endregion
    }
}
