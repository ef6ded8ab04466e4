using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Notification
{
	/// <summary>
	/// A notification category as Cache/GetCategoriesWithParents returns it. A parent groups the
	/// categories whose ParentCategoryId is its Id.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class FidoCategory
	{
		public string Description { get; set; }
		public bool HasParent { get; set; }
		public int Id { get; set; }
		public bool IsActive { get; set; }
		public bool IsParent { get; set; }
		public int? ParentCategoryId { get; set; }
	}
}
