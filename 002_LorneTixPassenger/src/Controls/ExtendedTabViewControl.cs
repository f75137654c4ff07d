using LorneTix.Passenger.Controls.TabView;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A TabViewControl whose tabs may draw their own headers: a tab's Header view takes the place
    /// of its icon and text above the selection underline.
    /// </summary>
    public class ExtendedTabViewControl : TabViewControl
    {
        protected override View CreateHeaderContent(TabItem item, bool isSelected)
        {
            if (item.Header == null)
                return base.CreateHeaderContent(item, isSelected);

            // The strip is rebuilt on every change, so the view leaves its previous cell first.
            (item.Header.Parent as Layout<View>)?.Children.Remove(item.Header);
            return item.Header;
        }
    }
}
