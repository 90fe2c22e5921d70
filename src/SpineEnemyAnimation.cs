/*
 * Base enemy animation that faces left or right according to the sign of the x scale. setLeft and
 * setRight force the sign while keeping its size. turn fires the Animator's "turn" trigger and
 * flips the scale after getTurnDuration seconds. Subclasses can override that timing and the
 * default 100×100 spatial size.
 */
using UnityEngine;
using System.Collections;

/*
* SpineEnemyAnimation
*/
 
public abstract class SpineEnemyAnimation : MonoBehaviour, IEnemyAnimation
{
	public virtual float getTurnDuration()
	{
		return 0.3f;
	}

	public virtual int getSpatialHeight()
	{
		return 100;
	}

	public virtual int getSpatialWidth()
	{
		return 100;
	}

	public void setLeft()
	{
		float originalScale = Mathf.Abs(CSTransform.GetScaleX (this.transform));
		CSTransform.SetScaleXY(this.transform, -originalScale, CSTransform.GetScaleY(this.transform));
	}

	public void setRight()
	{
		float originalScale = Mathf.Abs(CSTransform.GetScaleX (this.transform));
		CSTransform.SetScaleXY(this.transform, +originalScale, CSTransform.GetScaleY(this.transform));
	}

	public bool isLeft()
	{
		return CSTransform.GetScaleX (this.transform) < 0.0f;
	}

	public void turn()
	{
		// Needs an Animator on this object.
		this.GetComponent<Animator>().SetTrigger("turn");
		this.StartCoroutine(this.whenTurned());
	}

	IEnumerator whenTurned()
	{
		yield return new WaitForSeconds (this.getTurnDuration ());

		// This flips whatever sign the scale has at that moment, so two overlapping turns cancel
		// each other out.
		float originalScale = CSTransform.GetScaleX (this.transform);
		CSTransform.SetScaleXY (this.transform, -originalScale, CSTransform.GetScaleY(this.transform));
	}

	public Vector2 getSpatialSize()
	{
		return new Vector2 (this.getSpatialWidth (), this.getSpatialHeight ());
	}
}
