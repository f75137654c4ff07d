using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// Picks EmptyTemplate for the EmptyItem placeholder, ErrorTemplate for the ErrorItem one and
    /// ItemTemplate for every other item. The placeholders are matched by reference.
    /// </summary>
    public class EmptyItemTemplateSelector : DataTemplateSelector
    {
        public object EmptyItem { get; set; }
        public object ErrorItem { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (EmptyItem != null && ReferenceEquals(item, EmptyItem))
                return EmptyTemplate;
            if (ErrorItem != null && ReferenceEquals(item, ErrorItem))
                return ErrorTemplate;
            return ItemTemplate;
        }
    }
}
