/*
 * Identifies a source screen, with explicitly fixed numeric values.
 */
namespace NorneLin.Models;

public enum ScreenSource
{
    Shifts = 0,
    ShiftDetails = 1,
    AvailableShifts = 2
}
