using System;
using System.Threading.Tasks;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Map page state where the day and time of a scheduled ride are chosen. The time moves in
    /// steps of the "BookTimeStepInMinutes" setting and, while "BookTimeConstraintEnabled" is on,
    /// starts no sooner than the service's minimum hours ahead. One shared instance per page
    /// model, created by Initialize.
    /// </summary>
    public sealed class ChooseDateTimePageState : MainPageStateBase
    {
        private DateTime? _bookDate;
        private TimeSpan _bookTime;
        private double _bookTimeValue;
        private double _minBookTimeValue;
        private double _maxBookTimeValue;
        private DateTime _minBookDateTime;
        private int _step = 10;

        public static ChooseDateTimePageState Instance { get; private set; }

        public override string NavBarTitle => "Schedule Ride";

        public override bool IsNavCancelVisible => true;

        public override GridLength MapHeight => new GridLength(0);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => false;

        public override bool IsChooseVehicleCtrlVisible => false;

        /// <summary>
        /// The chosen day and time together.
        /// </summary>
        internal DateTime PickUpDateTime => (BookDate ?? MinBookDateTime).Date + BookTime;

        public DateTime? BookDate
        {
            get => _bookDate;
            set => SetProperty(ref _bookDate, value, UpdateTimeRange);
        }

        public TimeSpan BookTime
        {
            get => _bookTime;
            private set => SetProperty(ref _bookTime, value);
        }

        /// <summary>
        /// The slider position, in steps from midnight.
        /// </summary>
        public double BookTimeValue
        {
            get => _bookTimeValue;
            set => SetProperty(ref _bookTimeValue, Math.Max(MinBookTimeValue, Math.Min(MaxBookTimeValue, Math.Round(value))),
                () => BookTime = TimeSpan.FromMinutes(_bookTimeValue * _step));
        }

        public double MinBookTimeValue
        {
            get => _minBookTimeValue;
            private set => SetProperty(ref _minBookTimeValue, value);
        }

        public double MaxBookTimeValue
        {
            get => _maxBookTimeValue;
            private set => SetProperty(ref _maxBookTimeValue, value);
        }

        public DateTime MinBookDateTime
        {
            get => _minBookDateTime;
            private set => SetProperty(ref _minBookDateTime, value);
        }

        public DelegateCommand<DateTime?> BookDateChangedCommand { get; }

        public DelegateCommand BookLaterConfirmCommand { get; }

        public override bool OnBackButtonPressed() => GoBack();

        public override async Task OnEnter(INavigationParameters parameters)
        {
            await base.OnEnter(parameters);

            HideIdleMapControls();

            _step = Math.Max(1, Model._settingsService.GetValueOrDefault("BookTimeStepInMinutes", 10));

            var minBookDateTime = RoundUp(DateTime.Now.AddHours(ConstraintHours));

            // The last step of a day cannot be the slider's minimum, so a ride that could only
            // start then moves to the next day.
            if (minBookDateTime.TimeOfDay.TotalMinutes / _step >= LastStep)
            {
                minBookDateTime = minBookDateTime.Date.AddDays(1);
            }

            // The slider's minimum is lowered first, so it never passes a lowered maximum.
            MinBookTimeValue = 0d;
            MinBookDateTime = minBookDateTime;
            MaxBookTimeValue = LastStep;

            // A time chosen before is kept while it is still allowed.
            if (BookDate == null || PickUpDateTime < MinBookDateTime)
            {
                BookDate = MinBookDateTime.Date;
                BookTimeValue = MinBookDateTime.TimeOfDay.TotalMinutes / _step;
            }
            else
            {
                UpdateTimeRange();
            }

            ShowViews(true);
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            ShowViews(false);

            return base.OnExit(parameters);
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new ChooseDateTimePageState(model);
        }

        private ChooseDateTimePageState(MainPageViewModel model) : base(model)
        {
            // The slider keeps its minimum below its maximum from the first binding on.
            _maxBookTimeValue = LastStep;

            BookDateChangedCommand = new DelegateCommand<DateTime?>(date =>
            {
                if (date.HasValue)
                {
                    BookDate = date.Value.Date;
                }
            });

            BookLaterConfirmCommand = new DelegateCommand(async () =>
            {
                if (PickUpDateTime < RoundUp(DateTime.Now.AddHours(ConstraintHours)).AddMinutes(-_step))
                {
                    // The earliest time moved on while the passenger chose: the slider starts there now.
                    MinBookDateTime = RoundUp(DateTime.Now.AddHours(ConstraintHours));
                    UpdateTimeRange();
                    await DialogPopup.ShowWarning("PICKUP TIME", $"please choose a time after {MinBookDateTime:dddd d/M HH:mm}");
                    return;
                }

                await Model.GoToState(ConfirmPickupMainPageState.Instance);
            });

            GoBackCommand = new DelegateCommand(async () => await Model.GoBackToState(ChooseVehicleMainPageState.Instance));

            CancelCommand = new DelegateCommand(async () => await Model.GoToState(InitialMainPageState.Instance));

            AddView(new ChooseDateHeaderView(), Model.Page.AddHeader);
            AddView(new ChooseDateContentView(), Model.Page.AddContent);
            AddView(new ChooseDateFooterView(), Model.Page.AddFooter);
        }

        /// <summary>
        /// Hours a scheduled ride must be ahead of now; none while the constraint is off.
        /// </summary>
        private double ConstraintHours => Model._settingsService.GetValueOrDefault("BookTimeConstraintEnabled", true) ? Model.MinBookHours : 0d;

        private double LastStep => Math.Ceiling(24d * 60d / _step) - 1;

        /// <summary>
        /// On the first allowed day the slider starts at the first allowed time; on later days at
        /// midnight.
        /// </summary>
        private void UpdateTimeRange()
        {
            MinBookTimeValue = BookDate.HasValue && BookDate.Value.Date <= MinBookDateTime.Date ?
                MinBookDateTime.TimeOfDay.TotalMinutes / _step :
                0d;

            BookTimeValue = BookTimeValue;
        }

        private DateTime RoundUp(DateTime dateTime)
        {
            var steps = Math.Ceiling(dateTime.TimeOfDay.TotalMinutes / _step);
            return dateTime.Date.AddMinutes(steps * _step);
        }
    }
}
