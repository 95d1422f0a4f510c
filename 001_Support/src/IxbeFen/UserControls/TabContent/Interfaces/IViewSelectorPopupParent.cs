/*
 * Owner of a view-selector popup: closes it and holds a default view ID.
 */
using System;

namespace IxbeFen.UserControls.TabContent.Interfaces
{
	public interface IViewSelectorPopupParent
	{
		void ClosePopup(bool dialogResultOk);

		Guid DefaultViewId { get; set; }
	}
}
