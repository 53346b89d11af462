// Stand-in for the Actipro shared WPF controls (ActiproSoftware.Shared.Wpf30), used where the vendor's assembly cannot be had.
// The controls the tools' XAML uses, built on the WPF base controls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls.Calendar")]

namespace ActiproSoftware.Windows.Controls
{
    public enum OperationState { Normal }

    // A progress bar with an operation state.
    public class AnimatedProgressBar : ProgressBar
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), typeof(OperationState), typeof(AnimatedProgressBar), new PropertyMetadata(OperationState.Normal));

        public OperationState State
        {
            get => (OperationState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
    }

    // A list box whose items each show a radio button bound to the item's selection.
    public class RadioButtonList : ListBox
    {
        public RadioButtonList()
        {
            SelectionMode = SelectionMode.Single;
            var radio = new FrameworkElementFactory(typeof(RadioButton));
            radio.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            radio.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(ListBoxItem.IsSelected))
            {
                RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay
            });
            radio.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentControl.ContentProperty));
            var style = new Style(typeof(ListBoxItem));
            style.Setters.Add(new Setter(TemplateProperty, new ControlTemplate(typeof(ListBoxItem)) { VisualTree = radio }));
            ItemContainerStyle = style;
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Calendar
{
    // A date picker whose Value keeps the time of day.
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DatePicker)d).SelectedDate = ((DateTime?)e.NewValue)?.Date));

        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            var date = SelectedDate;
            if (date?.Date != Value?.Date)
                Value = date?.Date + (Value?.TimeOfDay ?? TimeSpan.Zero);
        }
    }
}
