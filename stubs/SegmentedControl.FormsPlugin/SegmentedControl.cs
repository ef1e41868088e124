// Stand-in for SegmentedControl.FormsPlugin: a row of segments of which one is selected.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SegmentedControl.FormsPlugin.Abstractions
{
    [ContentProperty("Children")]
    public class SegmentedControl : View
    {
        public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create(
            nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((SegmentedControl)bindable).ValueChanged?.Invoke(bindable, EventArgs.Empty));

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public IList<SegmentedControlOption> Children { get; } = new List<SegmentedControlOption>();

        /// <summary>
        /// Index of the selected segment, -1 (none) until one is chosen or bound; setting it to a
        /// new value raises ValueChanged.
        /// </summary>
        public int SelectedSegment
        {
            get { return (int)GetValue(SelectedSegmentProperty); }
            set { SetValue(SelectedSegmentProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public event EventHandler ValueChanged;
    }
}
