// Stand-in for the maker's timesheet enums.
namespace Oblatix.ManicTime.Shared.TimeSheet
{
    public enum RoundingOption
    {
        Nearest,
        Up,
        Down
    }

    public enum TotalType
    {
        None,
        Day,
        Week,
        Month
    }
}
