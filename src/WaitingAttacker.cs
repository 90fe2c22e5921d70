/*
 * Flies an enemy that bobs in place until it is activated, then shifts its height and flies left.
 * The machine starts in the wait state. Activation enables an event trigger that moves it to
 * stateChangeHeight, and after timeToChangeHeight a timed event moves it on to stateAttack. What
 * activates it depends on the mode: the main character passing startX plus activationBorder, the
 * object's right edge coming within activationBorder of the camera's right edge, or a collision
 * reported through collisionWithValnerelObject.
 */
using UnityEngine;

/*
* WaitingAttacker
*/
 
public class WaitingAttacker : MonoBehaviour, IXMachineObject
{
	public enum ActivationMode
	{
		ActivateByScreen,
		ActivateByValnerelBorder,
		ActivateByValnerelCollision
	}

    [Range(0.0f, 800.0f)]
    public float changeHeight = 300.0f;
    public float timeToChangeHeight = 2.0f;
    public float attackSpeed = 100.0f;
	public float activationBorder = 100.0f;
    public bool attackUp = false;
	public ActivationMode activationMode = ActivationMode.ActivateByValnerelBorder;

	private XMachinePlayer behavior;
	private XEventTrigger triggerOnScreen;
	private XStateMachine machine = new XStateMachine("WaitingAttacker");
	private XState stateWaitForValnerel = new XState("stateWaitForValnerel");
	private XState stateChangeHeight = new XState("stateChangeHeight");
	private XState stateAttack = new XState("stateAttackt");
	/// <summary>
	/// Base height for the bob and the height change; reset to the height reached when
	/// stateChangeHeight ends.
	/// </summary>
	private float startY;
	private float startX;
	/// <summary>
	/// An assumed width, used only by the on-screen test.
	/// </summary>
	private float figureWidth = 120.0f;
	private float sinusTime;
	private IEnemyAnimation anim;
	private ValnerelController valnerelController;

    public void Start()
    {
		// Needs the main character to carry a ValnerelController when this starts.
		this.valnerelController = GlobalGameOptions.getGlobalGameOptions().MainCharacter.GetComponent<ValnerelController>();
		this.anim = UtilValnerel.findEnemyAnimation (this.gameObject);
        this.startY = CSTransform.GetY (this.transform);
		this.startX = CSTransform.GetX (this.transform);
		this.setupMachine ();
    }

    private void setupMachine()
    {
        this.machine.setStartState(this.stateWaitForValnerel);

		// Enabling this trigger is how each activation mode leaves the wait state.
		this.triggerOnScreen = new XEventTrigger(this.stateChangeHeight);
		this.stateWaitForValnerel.addEvent(this.triggerOnScreen);
		this.stateChangeHeight.addEvent(new XEventTimeElapsed(this.stateAttack, this.timeToChangeHeight));

        this.behavior = new XMachinePlayer(this.machine, this);
    }

    public void Update()
    {
		float _dt = TimeEx.GameDeltaTime;
        XState state = this.behavior.update(_dt);

		if (state == this.stateWaitForValnerel)
		{
			if (this.activationMode == ActivationMode.ActivateByValnerelBorder)
			{
				if (CSTransform.GetX (valnerelController.transform) > this.startX + this.activationBorder)
				{
					this.triggerOnScreen.enabled = true;
				}
			}
			else if (this.activationMode == ActivationMode.ActivateByScreen)
			{
				Camera cam = Camera.main;
				// An orthographic camera's half width is aspect times orthographicSize; for
				// example, 16:9 with size 360 gives 640.
				float halfViewWidth = cam.aspect * cam.orthographicSize;

				if (CSTransform.GetX (this.transform) + this.figureWidth * 0.5f + this.activationBorder < CSTransform.GetX (cam.transform) + halfViewWidth)
				{
					this.triggerOnScreen.enabled = true;
				}
			}
			else if (this.activationMode == ActivationMode.ActivateByValnerelCollision)
			{
				// will be triggered by collisionWithValnerelObject
			}

			this.flySinus (_dt);
		}
		else if (state == this.stateChangeHeight)
		{
			float t = this.behavior.getTimeInStatePercentClamped (this.timeToChangeHeight);
			float h = this.changeHeight * Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f);
			// Example: changeHeight 300 halfway through gives h 150. The bob offset, frozen since
			// sinusTime no longer advances, is added so the switch does not jump.
			CSTransform.SetY (this.transform, this.startY + h * (this.attackUp ? 1 : -1) + this.getCurrentFlySinus());
			// The horizontal attack already starts while the height is changing.
			this.flyAttack (_dt);
		}
		else if (state == this.stateAttack)
		{
			this.flyAttack (_dt);
		}
    }

	void flyAttack(float _dt)
	{
		// Always flies toward negative x.
		CSTransform.SetX (this.transform, CSTransform.GetX (this.transform) - this.attackSpeed * _dt);
	}

	void flySinus(float _dt)
	{
		this.sinusTime += _dt;
		// A bob of ±10 units at 3 radians per second, a period of about 2.1 s.
		CSTransform.SetY(this.transform, this.startY + Mathf.Sin (this.sinusTime * 3.0f) * 10.0f);
	}

	private float getCurrentFlySinus()
	{
		return Mathf.Sin (this.sinusTime * 3.0f) * 10.0f;
	}

	public void onNewState(XState oldState, XState newState, float timeInOldState)
	{
		if (oldState == this.stateChangeHeight)
		{
			// Keeps the height reached as the new base when the height change ends.
			this.startY = CSTransform.GetY (this.transform);
		}

		if (newState == this.stateWaitForValnerel)
		{
			if (this.anim != null)
			{
				this.anim.setLeft();
			}
		}
		else if (newState == this.stateChangeHeight)
		{
			if (this.anim != null)
			{
				this.GetComponent<Animator> ().SetTrigger ("attack");
			}
		}
	}

	public GameObject getGameObject()
	{
		return this.gameObject;
	}

	public void collisionWithValnerelObject(GameObject valnerel)
	{
		// Sets the trigger whatever the activation mode is.
		this.triggerOnScreen.enabled = true;
	}
}
