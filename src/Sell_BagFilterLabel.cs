/*
 * A filter tab: MoveOut slides it up by OffsetY, applies its filter through SellManager and brings
 * it to the front; MoveIn slides it back to OriginY. Both kill the running tween first so the
 * moves never overlap.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class Sell_BagFilterLabel : MonoBehaviour
{
	private Tweener tweener_Move;
	public float MoveOutDuration;
	public float MoveInDuration;
	public float OffsetY;
	public float OriginY;
	public int FilterIndex; // 0 1 2 3
	public bool IsOut = false;
	public void OnClick()
	{
		MoveOut();
	}
	public void MoveOut()
	{
		// A tab that is already out ignores further clicks, so the filter is not reapplied.
		if (IsOut) return;
		if (tweener_Move != null && tweener_Move.IsActive()) tweener_Move.Kill();
		tweener_Move = transform.DOLocalMoveY(OriginY + OffsetY, MoveOutDuration);
		SellManager.instance.Filter(FilterIndex);
		IsOut = true;
		transform.SetAsLastSibling();
	}
	public void MoveIn()
	{
		IsOut = false;
		if (tweener_Move != null && tweener_Move.IsActive()) tweener_Move.Kill();
		tweener_Move = transform.DOLocalMoveY(OriginY, MoveInDuration);
		// Restores stacking order: index 0 goes to sibling 4 and index 3 to sibling 1.
		transform.SetSiblingIndex(4 - FilterIndex);
	}
}
