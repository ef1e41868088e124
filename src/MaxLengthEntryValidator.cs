/*
 * Keeps an Entry's text at most MaxLength characters by trimming it inside each TextChanged event.
 */
using Xamarin.Forms;

namespace ZenlaDor
{
    /// <summary>
    /// Entry behavior that cuts the text to MaxLength characters.
    /// </summary>
    public class MaxLengthEntryValidator : Behavior<Entry>
    {
        /// <summary>
        /// Left at its default of 0, any non-empty text is cut to an empty string.
        /// </summary>
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (e.NewTextValue != null && e.NewTextValue.Length > MaxLength)
            {
                // Setting Text raises TextChanged again, but the trimmed text is short enough, so
                // there is no loop; with MaxLength 5, "abcdef" becomes "abcde".
                entry.Text = e.NewTextValue.Substring(0, MaxLength);
            }
        }
    }
}
