/*
 * A bindable placeholder node whose only data is a newly generated GUID Id.
 */
using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
	public class VirtualNodeInfoModel : ViewModelBase
	{
		public string Id { get; set; }

		public VirtualNodeInfoModel()
		{
			Id = Guid.NewGuid().ToString();
		}

	}
}
