// Stand-in for the UI kit's controls (EZ GUI): buttons, sliders, panels, scroll lists and their items
// keep their state; nothing is drawn; a dismissed panel is out of sight. The host taps a button by its
// GameObject's name (Tap): its input delegates get PRESS then TAP, then its value-changed delegate runs,
// then methodToInvoke on scriptWithMethodToInvoke. A DISABLED button answers nothing, but for the input delegates of an action
// button set to call back when disabled.
using System.Collections.Generic;
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
	object Data { get; set; }
}

public interface IUIListObject : IUIObject
{
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		DRAG
	}

	public INPUT_EVENT evt;
	public IUIObject targetObj;
	public Vector3 inputDelta;
}

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public SpriteText spriteText;
	public bool autoResize = true;
	public object data;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	protected EZInputDelegate m_InputDelegate;
	protected EZValueChangedDelegate m_ChangeDelegate;
	private bool m_bControlIsEnabled = true;

	public object Data
	{
		get { return data; }
		set { data = value; }
	}

	public virtual bool controlIsEnabled
	{
		get { return m_bControlIsEnabled; }
		set { m_bControlIsEnabled = value; }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_InputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		m_InputDelegate -= del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_ChangeDelegate = del;
	}

	/// <summary>What a tap does when the control answers: the value-changed delegate, then the method.</summary>
	protected void ValueChanged()
	{
		if (m_ChangeDelegate != null)
			m_ChangeDelegate(this);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.SendMessage(methodToInvoke);
	}

	/// <summary>Host: a tap on the control. False when the control is inactive or disabled.</summary>
	public virtual bool Tap()
	{
		if (!gameObject.active || !controlIsEnabled)
			return false;
		SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
		SendInput(POINTER_INFO.INPUT_EVENT.TAP);
		ValueChanged();
		return true;
	}

	protected void SendInput(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = this;
		if (m_InputDelegate != null)
			m_InputDelegate(ref ptr);
	}

	/// <summary>Host: what the text screen shows of the control.</summary>
	public virtual string Describe()
	{
		return "enabled";
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public CONTROL_STATE controlState = CONTROL_STATE.NORMAL;
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;

	public override bool controlIsEnabled
	{
		get { return controlState != CONTROL_STATE.DISABLED; }
		set { SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
	}

	public void SetControlState(CONTROL_STATE s)
	{
		controlState = s;
	}

	public override string Describe()
	{
		return controlState.ToString();
	}
}

public class UIActionBtn : UIButton
{
	public bool bCallbackWhenDisable;

	/// <summary>Host: an enabled button is held down (ACTIVE) through the frame of its tap, and let go
	/// at the next frame's input.</summary>
	public override bool Tap()
	{
		if (gameObject.active && !controlIsEnabled && bCallbackWhenDisable)
		{
			SendInput(POINTER_INFO.INPUT_EVENT.PRESS);
			SendInput(POINTER_INFO.INPUT_EVENT.TAP);
			return true;
		}
		if (!gameObject.active || !controlIsEnabled)
			return false;
		CONTROL_STATE before = controlState;
		controlState = CONTROL_STATE.ACTIVE;
		System.Action release = null;
		release = () =>
		{
			Player.OnInput -= release;
			if (controlState == CONTROL_STATE.ACTIVE)
				controlState = before;
		};
		Player.OnInput += release;
		return base.Tap();
	}
}

public class UIListItem : UIButton, IUIListObject
{
}

public class UIScrollKnob : UIButton
{
}

/// <summary>A slider of value 0..1; setting the value runs its change delegate and method.</summary>
public class UISlider : AutoSpriteControlBase
{
	public float defaultValue;
	private float m_fValue;
	private bool m_bValueSet;
	private UIScrollKnob m_Knob;

	public float Value
	{
		get { return m_bValueSet ? m_fValue : defaultValue; }
		set
		{
			m_fValue = Mathf.Clamp01(value);
			m_bValueSet = true;
			ValueChanged();
		}
	}

	public UIScrollKnob GetKnob()
	{
		if (m_Knob == null)
		{
			GameObject go = new GameObject(name + " knob");
			go.transform.parent = transform;
			m_Knob = go.AddComponent<UIScrollKnob>();
		}
		return m_Knob;
	}

	public override string Describe()
	{
		return "value " + Value.ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture);
	}
}

/// <summary>A panel slides in and out of sight with its children, which keep their own state.</summary>
public class UIPanelBase : MonoBehaviour
{
	/// <summary>False while the panel is dismissed (out of sight).</summary>
	public bool shown = true;

	public virtual void BringIn()
	{
		shown = true;
	}

	public virtual void Dismiss()
	{
		shown = false;
	}
}

public class UIPanel : UIPanelBase
{
}

/// <summary>A list of items stacked from the top under a mover; the scroll position runs 0..1 over
/// the part that the viewable area leaves out.</summary>
public class UIScrollList : MonoBehaviour, IUIObject
{
	public Vector2 viewableArea;
	public bool touchScroll = true;
	public float scrollWheelFactor = 100f;
	public object data;
	protected GameObject mover;
	private readonly List<IUIListObject> m_Items = new List<IUIListObject>();
	private float m_fScrollPosition;

	public object Data
	{
		get { return data; }
		set { data = value; }
	}

	private GameObject Mover
	{
		get
		{
			if (mover == null)
			{
				mover = new GameObject("Mover");
				mover.transform.parent = transform;
				mover.transform.localPosition = Vector3.zero;
			}
			return mover;
		}
	}

	/// <summary>The mover exists from the start, as the kit builds it.</summary>
	protected virtual void Awake()
	{
		mover = Mover;
	}

	private float ContentHeight
	{
		get
		{
			float fHeight = 0f;
			foreach (IUIListObject item in m_Items)
				if (item is SpriteRoot sprite && sprite != null)
					fHeight += sprite.height;
			return fHeight;
		}
	}

	public float UnviewableArea
	{
		get { return Mathf.Max(0f, ContentHeight - viewableArea.y); }
	}

	public float ScrollPosition
	{
		get { return m_fScrollPosition; }
		set
		{
			m_fScrollPosition = Mathf.Clamp01(value);
			Vector3 v = Mover.transform.localPosition;
			v.y = m_fScrollPosition * UnviewableArea;
			Mover.transform.localPosition = v;
		}
	}

	public void ScrollWheel(float amt)
	{
		if (UnviewableArea > 0f)
			ScrollPosition = m_fScrollPosition - amt * scrollWheelFactor / UnviewableArea;
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		float fTop = -ContentHeight;
		go.transform.parent = Mover.transform;
		IUIListObject item = go.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (item == null)
			return null;
		m_Items.Add(item);
		SpriteRoot sprite = item as SpriteRoot;
		go.transform.localPosition = new Vector3(0f, fTop - (sprite == null ? 0f : sprite.height / 2f), 0f);
		return item;
	}
}

/// <summary>The kit's manager: one per scene that holds it; it maps the mouse through unchanged
/// (the layout is 1024x768).</summary>
public class UIManager : MonoBehaviour
{
	public static UIManager instance;
	public bool autoRotateKeyboardPortrait;
	public bool autoRotateKeyboardPortraitUpsideDown;

	protected virtual void Awake()
	{
		instance = this;
	}

	public static Vector3 GetMousePosition()
	{
		return Input.mousePosition;
	}

	public static Vector3 RemapInputPosition(Vector2 pos)
	{
		return pos;
	}

}
