using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// The cell of a real list item, as opposed to the empty and error cells of the same list.
    /// Its row is measured again whenever its view asks for a new size, so uneven rows follow
    /// content that grows after binding.
    /// </summary>
    public class ItemViewCell : ViewCell
    {
        private View _view;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName != nameof(View) || _view == View)
                return;

            if (_view != null)
                _view.MeasureInvalidated -= OnViewMeasureInvalidated;
            _view = View;
            if (_view != null)
                _view.MeasureInvalidated += OnViewMeasureInvalidated;
        }

        private void OnViewMeasureInvalidated(object sender, System.EventArgs e)
        {
            ForceUpdateSize();
        }
    }
}
