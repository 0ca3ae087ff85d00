// Stands in for UnityEngine.Purchasing.IAppleExtensions (in-app purchasing): restoring purchases.
using System;

namespace UnityEngine.Purchasing
{
	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}
}
