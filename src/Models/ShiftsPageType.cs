/*
 * Distinguishes available shifts from the user's own, numbered explicitly.
 */
namespace NorneLin.Models;

public enum ShiftsPageType
{
    Available = 0,
    MyShifts = 1
}
