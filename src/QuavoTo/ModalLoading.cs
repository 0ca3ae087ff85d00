/*
 * Modal with no behavior of its own beyond the base GNUIModal.
 */
using UnityEngine;

namespace QuavoTo
{
public class ModalLoading : GNUIModal{
	public override void Init(){
		base.Init();
	}
}
}
