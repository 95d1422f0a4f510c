/*
 * Applies an availability state to a group of WPF elements by setting their IsEnabled and
 * Visibility together. The first element passed in decides whether the group can be available, and
 * every listed element, including the first, receives each state change.
 */
namespace Support
{
    using CymeNex.DataEntry;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    class UIElementAvailability : AvailabilityNode
    {
        private UIElement primaryElement;

        private List<UIElement> elements = new List<UIElement>();

        public UIElementAvailability(IReadOnlyList<UIElement> container)
        {
            // An empty list is rejected because the first element is needed as the primary one.
            if (container.Count == 0)
            {
                throw new ArgumentException(StringTable.GetString(3665));
            }
            this.primaryElement = container[0];
            // The elements are copied into this node's own list, so later changes to the caller's
            // list do not affect it.
            foreach (UIElement uiElement in container)
            {
                this.elements.Add(uiElement);
            }
        }

        protected override bool CanBeAvailable
        {
            get
            {
                // Only the primary element is checked. Because ApplyStyle also changes the primary
                // element, after this node disables or hides it this property reads false until a
                // later state re-enables it.
                return this.primaryElement.Visibility == Visibility.Visible && this.primaryElement.IsEnabled;
            }
        }

        protected override void OnStateChanged(UnavailableStyle? ua)
        {
            foreach (UIElement c in this.elements)
            {
                this.ApplyStyle(c, ua);
            }
        }

        private void ApplyStyle(UIElement c, UnavailableStyle? ua)
        {
            // Disabled greys the element out but leaves it visible, so the layout is unchanged.
            if (ua == UnavailableStyle.Disabled)
            {
                c.IsEnabled = false;
                c.Visibility = Visibility.Visible;
            }
            else if (ua == UnavailableStyle.Removed)
            {
                c.IsEnabled = false;
                // Collapsed removes the element from the layout, so neighbouring controls close up
                // the gap.
                c.Visibility = Visibility.Collapsed;
            }
            else if (ua == UnavailableStyle.Invisible)
            {
                c.IsEnabled = false;
                // Hidden keeps the element's space in the layout but draws nothing.
                c.Visibility = Visibility.Hidden;
            }
            else
            {
                // A null style, or any value not matched above, makes the element enabled and
                // visible.
                c.IsEnabled = true;
                c.Visibility = Visibility.Visible;
            }
        }
    }
}
