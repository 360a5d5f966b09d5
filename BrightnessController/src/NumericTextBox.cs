using System.Windows;
using System.Windows.Controls;

namespace BrightnessController
{
    /// <summary>
    /// TextBox that only accepts non negative integers minValue &lt;= x &lt;= maxValue
    /// and allow arrow up and arrow down to increment the value
    /// </summary>
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// The maximum value.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        [System.ComponentModel.Description("The maximum value.")]
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(NumericTextBox), new PropertyMetadata(100));
        /// <summary>
        /// The minimum value.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        [System.ComponentModel.Description("The minimum value.")]
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(NumericTextBox), new PropertyMetadata(0));

        /// <summary>
        /// Validates that the number changes.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Empty text passes, so the box can be cleared while typing. A minus sign or any other
            // non-digit reverts to the last good value; setting Text re-enters here once with that
            // numeric text.
            if (IsNumericInput(this.Text))
            {
                int parsed;
                // Digits that do not parse, such as a value beyond int range or non-ASCII digits,
                // stay in the box but leave previousValue unchanged.
                if (int.TryParse(Text, out parsed))
                {
                    previousValue = parsed;
                }
            }
            else
            {
                this.Text = previousValue.ToString();
            }
            base.OnTextChanged(e);
        }

        private bool IsNumericInput(string text)
        {
            foreach (char c in text)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Stores the initial value so that if the new value isn't numeric
        /// this is the value that is populated.
        /// </summary>
        int previousValue = 0;
        /// <summary>
        /// Stores the initial value so that when the control loses focus
        /// we can ensure that it's valid (maybe something outside this control changed
        /// the value).
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // On unparsable text TryParse sets previousValue to 0.
            int.TryParse(this.Text, out previousValue);
            base.OnGotFocus(e);
        }
        /// <summary>
        /// When the control loses focus ensure that the value is valid within the
        /// bounds of this control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            int value = 0;
            // Clamped into MinValue..MaxValue; for example, 250 becomes 100 with the default
            // maximum. Text that does not parse reverts to previousValue, which is not clamped.
            if (int.TryParse(this.Text, out value))
            {
                if (value > this.MaxValue)
                {
                    value = this.MaxValue;
                }
                else if (value < this.MinValue)
                {
                    value = this.MinValue;
                }
            }
            else
            {
                value = previousValue;
            }
            this.Text = value.ToString();
            base.OnLostFocus(e);
        }
    }
}
