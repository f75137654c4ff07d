/*
 * Immutable snapshot of header, content and footer heights handed to a state's OnLayoutChanged.
 */
namespace LorneTix.Passenger.ViewModels
{
    public class LayoutContext
    {
        public double HeaderHeight { get; }
        public double ContentHeight { get; }
        public double FooterHeight { get; }

        public LayoutContext(double header, double content, double footer)
        {
            HeaderHeight = header;
            ContentHeight = content;
            FooterHeight = footer;
        }
    }
}
