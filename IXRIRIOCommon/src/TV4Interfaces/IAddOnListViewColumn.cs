/*
 * Member-less interface; ITV4AddOn lists add-on list view columns as this type.
 */
namespace IXRIRIO.TV4Interfaces
{
    public interface IAddOnListViewColumn { }
}
