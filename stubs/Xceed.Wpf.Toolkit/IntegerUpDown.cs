// Stands in for the Extended WPF Toolkit's IntegerUpDown: a text box holding an int kept within
// Minimum..Maximum, without spinner buttons.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box for an integer Value that stays within Minimum..Maximum.
    /// </summary>
    public class IntegerUpDown : TextBox
    {
        /// <summary>
        /// The smallest allowed value; null for no lower bound.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(int?), typeof(IntegerUpDown), new PropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// The largest allowed value; null for no upper bound.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(int?), typeof(IntegerUpDown), new PropertyMetadata(null, OnRangeChanged));

        /// <summary>
        /// The current value, coerced into Minimum..Maximum.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public int? Minimum
        {
            get { return (int?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int? Maximum
        {
            get { return (int?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Takes a typed number as the value at once, so a default button sees it without a focus change.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            int typed;
            if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out typed))
            {
                Value = typed;
            }
        }

        /// <summary>
        /// Replaces text that is not the value (not a number, or out of range) with the value.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ShowValue();
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            IntegerUpDown upDown = (IntegerUpDown)d;
            int? value = (int?)baseValue;
            if (value.HasValue && upDown.Minimum.HasValue && value < upDown.Minimum)
            {
                value = upDown.Minimum;
            }
            if (value.HasValue && upDown.Maximum.HasValue && value > upDown.Maximum)
            {
                value = upDown.Maximum;
            }
            return value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IntegerUpDown)d).ShowValue();
        }

        /// <summary>
        /// Writes the value into the text unless the text already reads as it, keeping the caret at the end.
        /// </summary>
        private void ShowValue()
        {
            int typed;
            if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out typed) && typed == Value)
            {
                return;
            }
            Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
            CaretIndex = Text.Length;
        }
    }
}
