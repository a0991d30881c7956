/*
 * Lists the shift sort orders, implicitly numbered from Date as zero.
 */
namespace NorneLin.Models;

public enum SortShiftsBy
{
    Date,
    Location,
    Job,
    Title,
    Opportunity
}
