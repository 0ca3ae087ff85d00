/*
 * Declares the callback each scroll-view item implements to refresh for its index.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Velvero
{
	/// <summary>
	/// Update item interface
	/// </summary>
	public interface IDynamicScrollViewItem
	{
		void onUpdateItem( int index, DynamicScrollView scrollView );
	}
}
