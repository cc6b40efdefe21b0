namespace DalleRex.CommonLib
{
	/// <summary>Marks the control that the host docks in its database (browse) panel.</summary>
	public interface IBrowseCtrl
	{
	}
}
