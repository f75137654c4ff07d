/*
 * Draws a month view on a fixed seven-column grid. Row 0 holds the arrows and title, row 1 the
 * weekday names, and rows 2 to 7 forty-two reusable day buttons. The shown month lives in _month,
 * kept on the first of a month. The arrows and SelectedDate changes move it. A change of any
 * bindable property calls Update, which rewrites the texts, colours and states of the existing
 * controls instead of rebuilding them. FirstShownDay ties cells to dates: cell i shows that day
 * plus i days.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Rensaria.Controls
{
    /// <summary>
    /// A month calendar: the month title between arrows, the weekday names from StartDay on, and
    /// the month's days in weeks. Days before MinDate cannot be picked. Tapping a day makes it
    /// SelectedDate, framed in SelectedDatesBorderColor, and runs DateCommand with that date.
    /// </summary>
    public class Calendar : ContentView
    {
        /// <summary>
        /// Two-way, so a tap writes the picked date back to the bound source; its change handler
        /// also moves the view to that date's month.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).OnSelectedDateChanged());

        /// <summary>
        /// Each property made through Create redraws the whole calendar when it changes.
        /// </summary>
        public static readonly BindableProperty MinDateProperty = Create(nameof(MinDate), typeof(DateTime?), null);
        public static readonly BindableProperty StartDayProperty = Create(nameof(StartDay), typeof(DayOfWeek), DayOfWeek.Sunday);
        public static readonly BindableProperty DateCommandProperty = Create(nameof(DateCommand), typeof(ICommand), null);
        public static readonly BindableProperty DatesBackgroundColorProperty = Create(nameof(DatesBackgroundColor), typeof(Color), Color.White);
        public static readonly BindableProperty DatesFontAttributesProperty = Create(nameof(DatesFontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty DatesFontSizeProperty = Create(nameof(DatesFontSize), typeof(double), 14d);
        public static readonly BindableProperty DatesTextColorProperty = Create(nameof(DatesTextColor), typeof(Color), Color.Black);
        public static readonly BindableProperty SelectedDatesBorderColorProperty = Create(nameof(SelectedDatesBorderColor), typeof(Color), Color.Black);
        public static readonly BindableProperty TitleLabelBackgroudColorProperty = Create(nameof(TitleLabelBackgroudColor), typeof(Color), Color.White);
        public static readonly BindableProperty TitleLabelFontFamilyProperty = Create(nameof(TitleLabelFontFamily), typeof(string), null);
        public static readonly BindableProperty TitleLabelFormatProperty = Create(nameof(TitleLabelFormat), typeof(string), "MMMM yyyy");
        public static readonly BindableProperty TitleLabelTextColorProperty = Create(nameof(TitleLabelTextColor), typeof(Color), Color.Black);
        public static readonly BindableProperty TitleLeftArrowTextColorProperty = Create(nameof(TitleLeftArrowTextColor), typeof(Color), Color.Black);
        public static readonly BindableProperty TitleRightArrowTextColorProperty = Create(nameof(TitleRightArrowTextColor), typeof(Color), Color.Black);
        public static readonly BindableProperty WeekdaysBackgroundColorProperty = Create(nameof(WeekdaysBackgroundColor), typeof(Color), Color.White);
        public static readonly BindableProperty WeekdaysFontFamilyProperty = Create(nameof(WeekdaysFontFamily), typeof(string), null);
        public static readonly BindableProperty WeekdaysFontSizeProperty = Create(nameof(WeekdaysFontSize), typeof(double), 14d);
        public static readonly BindableProperty WeekdaysFormatProperty = Create(nameof(WeekdaysFormat), typeof(string), "ddd");
        public static readonly BindableProperty WeekdaysTextColorProperty = Create(nameof(WeekdaysTextColor), typeof(Color), Color.Black);

        /// <summary>
        /// Text colour of disabled days, such as those before MinDate.
        /// </summary>
        private static readonly Color DisabledDateColor = Color.FromHex("#BDBDBD");

        private readonly Grid _grid;
        private readonly Label _title;
        private readonly Button _previous;
        private readonly Button _next;
        /// <summary>
        /// Forty-two day cells make six weeks, enough for any month: a start offset of at most 6
        /// plus 31 days needs 37 cells.
        /// </summary>
        private readonly Label[] _weekdays = new Label[7];
        private readonly Button[] _days = new Button[42];
        /// <summary>
        /// First day of the month on screen, at midnight; it starts at the current month.
        /// </summary>
        private DateTime _month;

        public Calendar()
        {
            _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            _grid = new Grid { ColumnSpacing = 0, RowSpacing = 2 };
            for (var column = 0; column < 7; column++)
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            _previous = CreateArrow("<", -1, 0);
            _next = CreateArrow(">", 1, 6);
            _title = new Label { FontSize = 18, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            // Spans columns 1 to 5, between the arrows in columns 0 and 6.
            _grid.Children.Add(_title, 1, 6, 0, 1);

            for (var column = 0; column < 7; column++)
            {
                _weekdays[column] = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Padding = new Thickness(0, 6) };
                _grid.Children.Add(_weekdays[column], column, 1);
            }

            for (var i = 0; i < _days.Length; i++)
            {
                // Copied because a for loop shares one i across all iterations; without the copy,
                // every handler would see 42, the value i has after the loop.
                var index = i;
                _days[i] = new Button { Padding = 0, HeightRequest = 40, BorderWidth = 0, CornerRadius = 20 };
                _days[i].Clicked += (sender, args) => OnDayClicked(index);
                // Cell i goes to column i mod 7 and row 2 plus i div 7; for example, i = 15 lands
                // in column 1, row 4.
                _grid.Children.Add(_days[i], i % 7, 2 + i / 7);
            }

            Content = _grid;
            // Fills the grid once, because properties left at their defaults raise no change and
            // so never trigger Update.
            Update();
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public DateTime? MinDate
        {
            get => (DateTime?)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public DayOfWeek StartDay
        {
            get => (DayOfWeek)GetValue(StartDayProperty);
            set => SetValue(StartDayProperty, value);
        }

        public ICommand DateCommand
        {
            get => (ICommand)GetValue(DateCommandProperty);
            set => SetValue(DateCommandProperty, value);
        }

        public Color DatesBackgroundColor
        {
            get => (Color)GetValue(DatesBackgroundColorProperty);
            set => SetValue(DatesBackgroundColorProperty, value);
        }

        public FontAttributes DatesFontAttributes
        {
            get => (FontAttributes)GetValue(DatesFontAttributesProperty);
            set => SetValue(DatesFontAttributesProperty, value);
        }

        public double DatesFontSize
        {
            get => (double)GetValue(DatesFontSizeProperty);
            set => SetValue(DatesFontSizeProperty, value);
        }

        public Color DatesTextColor
        {
            get => (Color)GetValue(DatesTextColorProperty);
            set => SetValue(DatesTextColorProperty, value);
        }

        public Color SelectedDatesBorderColor
        {
            get => (Color)GetValue(SelectedDatesBorderColorProperty);
            set => SetValue(SelectedDatesBorderColorProperty, value);
        }

        public Color TitleLabelBackgroudColor
        {
            get => (Color)GetValue(TitleLabelBackgroudColorProperty);
            set => SetValue(TitleLabelBackgroudColorProperty, value);
        }

        public string TitleLabelFontFamily
        {
            get => (string)GetValue(TitleLabelFontFamilyProperty);
            set => SetValue(TitleLabelFontFamilyProperty, value);
        }

        /// <summary>
        /// Date format of the month title, e.g. "MMMM".
        /// </summary>
        public string TitleLabelFormat
        {
            get => (string)GetValue(TitleLabelFormatProperty);
            set => SetValue(TitleLabelFormatProperty, value);
        }

        public Color TitleLabelTextColor
        {
            get => (Color)GetValue(TitleLabelTextColorProperty);
            set => SetValue(TitleLabelTextColorProperty, value);
        }

        public Color TitleLeftArrowTextColor
        {
            get => (Color)GetValue(TitleLeftArrowTextColorProperty);
            set => SetValue(TitleLeftArrowTextColorProperty, value);
        }

        public Color TitleRightArrowTextColor
        {
            get => (Color)GetValue(TitleRightArrowTextColorProperty);
            set => SetValue(TitleRightArrowTextColorProperty, value);
        }

        public Color WeekdaysBackgroundColor
        {
            get => (Color)GetValue(WeekdaysBackgroundColorProperty);
            set => SetValue(WeekdaysBackgroundColorProperty, value);
        }

        public string WeekdaysFontFamily
        {
            get => (string)GetValue(WeekdaysFontFamilyProperty);
            set => SetValue(WeekdaysFontFamilyProperty, value);
        }

        public double WeekdaysFontSize
        {
            get => (double)GetValue(WeekdaysFontSizeProperty);
            set => SetValue(WeekdaysFontSizeProperty, value);
        }

        /// <summary>
        /// Date format of the weekday names, e.g. "ddd".
        /// </summary>
        public string WeekdaysFormat
        {
            get => (string)GetValue(WeekdaysFormatProperty);
            set => SetValue(WeekdaysFormatProperty, value);
        }

        public Color WeekdaysTextColor
        {
            get => (Color)GetValue(WeekdaysTextColorProperty);
            set => SetValue(WeekdaysTextColorProperty, value);
        }

        /// <summary>
        /// Shared factory: one-way by default, with a full Update on every change.
        /// </summary>
        private static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(Calendar), defaultValue,
                propertyChanged: (bindable, oldValue, newValue) => ((Calendar)bindable).Update());
        }

        private Button CreateArrow(string text, int months, int column)
        {
            var arrow = new Button { Text = text, FontSize = 20, BackgroundColor = Color.Transparent, Padding = 0 };
            // AddMonths on the first of a month lands on the first again, so _month keeps its
            // rule.
            arrow.Clicked += (sender, args) =>
            {
                _month = _month.AddMonths(months);
                Update();
            };
            _grid.Children.Add(arrow, column, 0);
            return arrow;
        }

        private void OnSelectedDateChanged()
        {
            // A date picked elsewhere brings its month into view.
            if (SelectedDate != null)
                _month = new DateTime(SelectedDate.Value.Year, SelectedDate.Value.Month, 1);
            // Redraws even when the month is unchanged, so the frame moves to the newly selected
            // day.
            Update();
        }

        /// <summary>
        /// Steps back to the last StartDay on or before the first of the month. For example, a
        /// month starting on Wednesday (3) with StartDay Monday (1) gives (3 - 1 + 7) % 7 = 2, so
        /// the grid starts two days earlier, on a Monday. Adding 7 keeps the result non-negative
        /// when StartDay falls later in the week than the first.
        /// </summary>
        private DateTime FirstShownDay => _month.AddDays(-(((int)_month.DayOfWeek - (int)StartDay + 7) % 7));

        /// <summary>
        /// Compares with MinDate's date part, so a MinDate with a time of day still allows the
        /// whole of that day.
        /// </summary>
        private bool CanPick(DateTime day) => MinDate == null || day >= MinDate.Value.Date;

        private void OnDayClicked(int index)
        {
            var day = FirstShownDay.AddDays(index);
            // Cells outside the shown month are hidden, but this check also stops a tap from
            // selecting a neighbouring month's date or one before MinDate.
            if (day.Month != _month.Month || !CanPick(day))
                return;

            // Goes through the two-way binding and OnSelectedDateChanged, which redraws the frame,
            // before the command runs with the same date.
            SelectedDate = day;
            if (DateCommand != null && DateCommand.CanExecute(day))
                DateCommand.Execute(day);
        }

        private void Update()
        {
            // TitleLabelFormat and WeekdaysFormat are DateTime format strings, applied with the
            // current culture.
            _title.Text = _month.ToString(TitleLabelFormat);
            _title.FontFamily = TitleLabelFontFamily;
            _title.TextColor = TitleLabelTextColor;
            _title.BackgroundColor = TitleLabelBackgroudColor;
            _previous.TextColor = TitleLeftArrowTextColor;
            _next.TextColor = TitleRightArrowTextColor;
            // Months that end before MinDate hold nothing to pick.
            _previous.IsEnabled = CanPick(_month.AddDays(-1));

            var first = FirstShownDay;
            for (var column = 0; column < 7; column++)
            {
                var label = _weekdays[column];
                // Column 0 shows FirstShownDay, whose weekday is StartDay, so the names follow the
                // chosen week start.
                label.Text = first.AddDays(column).ToString(WeekdaysFormat);
                label.FontFamily = WeekdaysFontFamily;
                label.FontSize = WeekdaysFontSize;
                label.TextColor = WeekdaysTextColor;
                label.BackgroundColor = WeekdaysBackgroundColor;
            }

            for (var i = 0; i < _days.Length; i++)
            {
                var day = first.AddDays(i);
                var button = _days[i];
                var inMonth = day.Month == _month.Month;
                // Compares only the date part of SelectedDate against the midnight cell date, so a
                // SelectedDate carrying a time still frames its day.
                var selected = inMonth && SelectedDate?.Date == day;
                // Days of neighbouring months keep their grid cells but are hidden, so the month's
                // own days stay in the right columns.
                button.IsVisible = inMonth;
                button.Text = day.Day.ToString();
                button.IsEnabled = inMonth && CanPick(day);
                // Disabled days, whether before MinDate or hidden, get the grey colour regardless
                // of DatesTextColor.
                button.TextColor = button.IsEnabled ? DatesTextColor : DisabledDateColor;
                button.FontSize = DatesFontSize;
                button.FontAttributes = DatesFontAttributes;
                button.BackgroundColor = DatesBackgroundColor;
                // All days share the border colour; only the selected one gets a visible width of
                // 2.
                button.BorderColor = SelectedDatesBorderColor;
                button.BorderWidth = selected ? 2 : 0;
            }
        }
    }
}
