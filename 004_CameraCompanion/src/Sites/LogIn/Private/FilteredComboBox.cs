/*
 * Provides an editable combo box that narrows its list of sites to those whose names contain the
 * typed text, while keeping the user's typing in the box. UnfilteredItems holds the full list;
 * RefreshFilter rebuilds ItemsSource from it using currentFilter, and runs again whenever
 * UnfilteredItems is replaced. Key handlers record the text in oldFilter on key down and compare
 * it on key up to detect typing, which triggers a refilter, opens the drop-down and selects the
 * first match. Tab, Enter, closing the drop-down and losing focus then commit a selection and
 * restore the full list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CameraCompanion.Sites.LogIn.Private
{
    [TemplatePart(Name = ToggleButtonName, Type = typeof(ToggleButton))]
    internal class FilteredComboBox : ComboBox
    {
        public static readonly DependencyProperty UnfilteredItemsProperty = DependencyProperty.Register(nameof(UnfilteredItems), typeof(IEnumerable<SiteViewModel>), typeof(FilteredComboBox), new PropertyMetadata(OnUnfilteredItemsChanged));

        private const string TextBoxName = "PART_EditableTextBox";
        private const string ToggleButtonName = "PART_ToggleButton";

        /// <summary>
        /// oldFilter holds Text as it was at the last key down, and currentFilter holds the text
        /// that the list is currently filtered by.
        /// </summary>
        private string oldFilter = string.Empty;
        private string currentFilter = string.Empty;

        private TextBox editableTextBox;
        private ToggleButton toggleButton;

        public FilteredComboBox()
        {
            DropDownClosed += DropDownMenuClosed;
            IsEditable = true;
            ItemsSource = UnfilteredItems;
        }

        public IEnumerable<SiteViewModel> UnfilteredItems
        {
            get
            {
                return (IEnumerable<SiteViewModel>)GetValue(UnfilteredItemsProperty);
            }

            set
            {
                SetValue(UnfilteredItemsProperty, value);
            }
        }

        /// <summary>
        /// Unhooks the old toggle button before looking up the template parts, so that reapplying
        /// the template leaves no stale handler on the previous button.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (toggleButton != null)
            {
                toggleButton.PreviewMouseLeftButtonDown -= ToggleButton_OnPreviewMouseLeftButtonDown;
            }

            editableTextBox = GetTemplateChild(TextBoxName) as TextBox;
            toggleButton = GetTemplateChild(ToggleButtonName) as ToggleButton;

            if (toggleButton != null)
            {
                toggleButton.PreviewMouseLeftButtonDown += ToggleButton_OnPreviewMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Records Text on the way out so that OnKeyUp can tell whether the key changed the typed
        /// text.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Enter)
            {
                IsDropDownOpen = false;

                // Tab and Enter with nothing selected commit the first item in the list, which
                // after filtering is the first match.
                if (SelectedIndex == -1)
                {
                    SelectedIndex = 0;
                }
            }
            else if (e.Key == Key.Escape)
            {
                IsDropDownOpen = false;

                SelectedIndex = 0;
                // Selecting index 0 overwrites Text with that item's text, so the filter text is
                // written back after it.
                Text = currentFilter;
            }
            else if (e.Key == Key.Down && !IsDropDownOpen)
            {
                IsDropDownOpen = true;

                oldFilter = Text;

                // Base handling of Down can move the selection and replace Text; the typed text
                // saved just before is restored, kept as the filter, and the list is refiltered.
                base.OnPreviewKeyDown(e);

                Text = currentFilter = oldFilter;
                
                RefreshFilter();

                // Returns early because oldFilter was already set above.
                return;
            }
            else
            {
                base.OnPreviewKeyDown(e);
            }

            oldFilter = Text;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Navigation, Escape and Shift keys do not change the typed text, so they skip
            // refiltering.
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Escape || e.Key == Key.RightShift || e.Key == Key.LeftShift)
            {
                return;
            }

            if (e.Key == Key.Tab || e.Key == Key.Enter)
            {
                if (SelectedIndex == -1)
                {
                    SelectedIndex = 0;
                }

                // After a commit the full list comes back, so the next drop-down shows every site.
                ClearFilter();
                return;
            }

            if (Text != oldFilter || string.IsNullOrEmpty(Text))
            {
                // Changing the selection rewrites Text and moves the caret, so both are saved
                // first and restored after the first match has been selected.
                var tmpCaretPosition = editableTextBox.SelectionStart;
                var tmpText = Text;

                // Clearing the selection before ItemsSource is replaced keeps the old item's text
                // from being kept or reapplied.
                SelectedIndex = -1;
                currentFilter = tmpText;
                RefreshFilter();

                IsDropDownOpen = true;

                // Autocomplete & Restore user input
                SelectedIndex = 0;
                Text = tmpText;
                editableTextBox.SelectionStart = tmpCaretPosition;
            }

            base.OnKeyUp(e);
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Moving focus to a button or to an item inside the drop-down keeps the current filter
            // and selection.
            if (e.NewFocus is ButtonBase || e.NewFocus is ComboBoxItem)
            {
                return;
            }

            if (SelectedIndex == -1)
            {
                // A filter that matched nothing leaves an empty list, so the full list is restored
                // before the first item is selected.
                if (ItemsSource != null && !ItemsSource.GetEnumerator().MoveNext())
                {
                    ClearFilter();
                }

                SelectedIndex = 0;
            }
            else
            {
                // Clearing and then reapplying the same index makes the box show the selected
                // item's text instead of any partial typing.
                var tmpSelectedIndex = SelectedIndex;
                SelectedIndex = -1;
                Text = string.Empty;
                SelectedIndex = tmpSelectedIndex;
            }

            base.OnPreviewLostKeyboardFocus(e);
        }

        private void ToggleButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Keeps keyboard focus in the text box when the drop-down arrow is clicked, so typing
            // can continue.
            editableTextBox.Focus();
        }

        private void DropDownMenuClosed(object sender, EventArgs e)
        {
            ClearFilter();
        }

        /// <summary>
        /// Refilters whenever the full list is replaced, so ItemsSource never keeps showing items
        /// from an old list.
        /// </summary>
        private static void OnUnfilteredItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FilteredComboBox)d).RefreshFilter();
        }

        private void ClearFilter()
        {
            currentFilter = string.Empty;
            RefreshFilter();
        }

        private void RefreshFilter()
        {
            if (string.IsNullOrEmpty(currentFilter))
            {
                ItemsSource = UnfilteredItems;
            }
            else
            {
                // The match is a case-insensitive substring test on Name, with results ordered by
                // SiteNameCustomSorter for the current filter; ToList builds the list now, so
                // later changes to currentFilter do not change it.
                ItemsSource = UnfilteredItems
                    .Where(site => site.Name.ToUpperInvariant().Contains(currentFilter.ToUpperInvariant()))
                    .OrderBy(i => i.Name, new SiteNameCustomSorter(currentFilter))
                    .ToList();
            }
        }
    }
}
