/*
 * Runs lists of stored method calls when physics contacts happen. Enter, stay and exit events from
 * trigger or collision callbacks are filtered by tag, then routed through Execute to the matching
 * list. There each DMethodInvoke entry may first be handed the touching object, and then it runs.
 * Awake resolves each entry's TMethod and relabels the groups by collider type. A single shared
 * timer, currTime, paces stay calls to one per stayPeriod across all touching objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System; //Tag

/// <summary>
/// This Component calls a method on a stated target when any of its trigger events are called.
/// This Component has no independet value, but stores the values in other components.
/// This single component abilitates a wide gomplex gameplay in a easier and faster way.
/// </summary>

[AddComponentMenu("D Utilities/Trigger Invoker", 1)]
public class DTriggerInvoker : MonoBehaviour
{
	#region public variables
	[HideInInspector]
	public List<DMethodInvoke> EnterGroup = new List<DMethodInvoke>();
	[HideInInspector]
	public List<DMethodInvoke> ExitGroup = new List<DMethodInvoke>();
	[HideInInspector]
	public List<DMethodInvoke> StayGroup = new List<DMethodInvoke>();
	public enum TrigGroup { Enter, Stay, Exit };
	#endregion
	#region hidden variables
	[HideInInspector]
	public float
		stayPeriod,
		currTime;
	[HideInInspector]
	public string
		[] triggerGroupName = new string[] { "OnTriggerEnter()", "OnTriggerStay()", "OnTriggerExit()" };
	//Store if a foldout is showing or not to hide connections 
	[HideInInspector]
	public bool[]
		showConnections = new bool[] { true, true, true };
	/// <summary>
	/// Bit mask over positions in tagList: 0 accepts no tag, -1 accepts every tag, and otherwise
	/// bit n accepts tagList[n].
	/// </summary>
	public int tagMask = -1;
	[HideInInspector]
	public List<string> tagList = new List<string>(0);//Tag
	#endregion


	#region Void Metods


	void Awake()
	{
		InitializeTriggersMethods();
		UpdateGroupNames();
	}

	void Update()
	{

	}

	#region Trigger Methods
	void OnTriggerEnter(Collider other)
	{
		// The timer is reset before the tag check, so a contact from any object restarts the stay
		// interval.
		currTime = 0;
		if (!IsTagIncluded(other.tag))
		{
			return;
		}
		Execute(TrigGroup.Enter,other.gameObject);
	}

	void OnTriggerExit(Collider other)
	{
		// Setting the timer to stayPeriod makes the next accepted stay event fire at once rather
		// than after a full period.
		currTime = stayPeriod;
		if (!IsTagIncluded(other.tag))
		{
			return;
		}
		Execute(TrigGroup.Exit, other.gameObject);
	}

	void OnTriggerStay(Collider other)
	{
		if (!IsTagIncluded(other.tag))
		{
			return;
		}
		// With stayPeriod 0.5 and 0.02-second steps, the Stay list runs about every 25th call.
		// With stayPeriod 0 it runs on every call.
		currTime += Time.deltaTime;
		if (currTime >= stayPeriod)
		{
			currTime = 0;
			Execute(TrigGroup.Stay, other.gameObject);
		}
	}
	#endregion
	#region Collision Methods
	void OnCollisionEnter(Collision other)
	{
		currTime = 0;
		if (!IsTagIncluded(other.gameObject.tag))
		{
			return;
		}
		Execute(TrigGroup.Enter, other.gameObject);
	}

	void OnCollisionExit(Collision other)
	{
		// Unlike trigger exit, collision exit clears the timer to zero.
		currTime = 0;
		if (!IsTagIncluded(other.gameObject.tag))
		{
			return;
		}
		Execute(TrigGroup.Exit, other.gameObject);
	}

	void OnCollisionStay(Collision other)
	{
		if (!IsTagIncluded(other.gameObject.tag))
		{
			return;
		}
		currTime += Time.deltaTime;
		if (currTime >= stayPeriod)
		{
			currTime = 0;
			Execute(TrigGroup.Stay, other.gameObject);
		}
	}
	#endregion

	#region Gizmos
	void OnDrawGizmosSelected()
	{
		if (EnterGroup == null || ExitGroup == null || StayGroup == null)
			return;
		// Indices 0, 1 and 2 of showConnections stand for Enter, Stay and Exit, the same order as
		// triggerGroupName.
		if (showConnections[0]) 
			for (int i = 0; i < EnterGroup.Count; i++) 
			{
				Gizmos.color = new Color(0.1f, 0.8f, 1, 0.7f);
				if (EnterGroup[i].stateIndex > 0)
				{
					Gizmos.color = new Color(0, 0, 0, 0.5f);
				}
				if (EnterGroup[i].objTarget)
				{
					// Each group's lines start from a different small offset, forward for Enter,
					// right for Exit and up for Stay, so the connections stay apart.
					Gizmos.DrawLine(transform.position + Vector3.forward * 0.3f, EnterGroup[i].objTarget.transform.position);
				}
			}
		if (showConnections[2]) 
			for (int i = 0; i < ExitGroup.Count; i++) 
			{
				Gizmos.color = new Color(1, 0.4f, 0.4f, 0.7f);
				if (ExitGroup[i].stateIndex > 0)
				{
					Gizmos.color = new Color(0, 0, 0, 0.5f);
				}
				if (ExitGroup[i].objTarget)
				{
					Gizmos.DrawLine(transform.position + Vector3.right * 0.3f, ExitGroup[i].objTarget.transform.position);
				}
			}

		if (showConnections[1]) 
			for (int i = 0; i < StayGroup.Count; i++) 
			{
				Gizmos.color = new Color(0.5f, 0.5f, 1f, 0.7f);
				if (StayGroup[i].stateIndex > 0)
				{
					Gizmos.color = new Color(0, 0, 0, 0.5f);
				}
				if (StayGroup[i].objTarget)
				{
					Gizmos.DrawLine(transform.position + Vector3.up * 0.3f, StayGroup[i].objTarget.transform.position);
				}
			}
	}
	#endregion
	#endregion

	#region Other Methods
	public void UpdateGroupNames()
	{
		if (GetComponent<Collider>() != null)
		{
			if (GetComponent<Rigidbody>() == null)
			{
				// Unity reports trigger and collision contacts only when a Rigidbody is involved,
				// so a kinematic one is added if missing.
				gameObject.AddComponent<Rigidbody>().isKinematic = true;
			}
			if (GetComponent<Collider>().isTrigger)
			{
				triggerGroupName = new string[] { "OnTriggerEnter()", "OnTriggerStay()", "OnTriggerExit()" };
			}
			else
			{
				triggerGroupName = new string[] { "OnCollisionEnter()", "OnCollisionStay()", "OnCollisionExit()" };
			}
		}
		else
		{
			// With no collider, the groups run only through direct calls to Execute, and the
			// labels say so.
			triggerGroupName=new string[] { "Execute(Enter)", "Execute(Stay)", "Execute(Exit)" };
		}
	}

	//Get the methods from the selected target 
	public void InitializeTriggersMethods()
	{
		if (EnterGroup != null)
			for (int i = 0; i < EnterGroup.Count; i++)
			{
				// Resolved once from each entry's target and stored methodIndex.
				EnterGroup[i].TMethod = DMethodInvoke.GetMethod(EnterGroup[i].objTarget, EnterGroup[i].methodIndex);
			}

		if (ExitGroup != null)
			for (int i = 0; i < ExitGroup.Count; i++)
			{
				ExitGroup[i].TMethod = DMethodInvoke.GetMethod(ExitGroup[i].objTarget, ExitGroup[i].methodIndex);
			}
		if (StayGroup != null)
			for (int i = 0; i < StayGroup.Count; i++)
			{
				StayGroup[i].TMethod = DMethodInvoke.GetMethod(StayGroup[i].objTarget, StayGroup[i].methodIndex);
			}
	}

	public bool IsTagIncluded(string tag)//Tag
	{
		if (tagMask == 0)
			return false;

		if (tagMask == -1)
			return true;

		// Shift binds tighter than &, so this tests bit IndexOf(tag) of the mask: tagList [A, B]
		// with mask 2 accepts only B. A tag missing from tagList gives index -1, which C# masks to
		// a shift of 31, so the sign bit is tested.
		return ((1 << tagList.IndexOf(tag) & tagMask) != 0);
	}

	//Execute the actions called by the triggers
	public void Execute(TrigGroup group,GameObject finger=null)
	{
		// Enter is 0, so any value of 3 or more is rejected. Stay and any other remaining value
		// fall to the last branch.
		if (group >= TrigGroup.Enter + 3)
		{
			Debug.Log("Overflow");
			return;
		}
		if (group == TrigGroup.Enter)
		{
			if (EnterGroup == null)
				return;
			for (int i = 0; i < EnterGroup.Count; ++i)
			{
				// finger is null when Execute is called without an object.
				if (EnterGroup[i].searchInFinger)
					EnterGroup[i].SetObjectValueFromFinger(finger);
				EnterGroup[i].Execute();
			}
		}
		else if (group == TrigGroup.Exit)
		{
			if (ExitGroup == null)
				return;
			for (int i=0;i<ExitGroup.Count;++i)
			{
				if (ExitGroup[i].searchInFinger)
					ExitGroup[i].SetObjectValueFromFinger(finger);
				ExitGroup[i].Execute();
			}
		}
		else
		{
			if (StayGroup == null)
			{			
				Debug.Log("StayGroup arregloNulo"); 
				return;
			}
			for (int i=0;i<StayGroup.Count;++i)
			{
				if (StayGroup[i].searchInFinger)
					StayGroup[i].SetObjectValueFromFinger(finger);
				StayGroup[i].Execute();
			}
		}
	}

	public int AddTrigger<T>(TrigGroup triggerGroup, GameObject target, Type classType, string methodName, T parameterValue)
	{
		if (parameterValue == null || target==null || classType==null)
		{
			// The log names the type of the calling method, taken from the stack frame one level
			// up.
			Debug.Log("AddTrigger fail, null parameters. ("+new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().DeclaringType.Name+")");
			return 0;
		}

		int resultIndex = 0;
		DMethodInvoke dMethodResult = new DMethodInvoke();
		dMethodResult.SetTrigger(target,classType,methodName,parameterValue);
	
		// Any group other than Exit or Stay goes to Enter. The result is the index within that one
		// list, not the flat index used by SetEnable.
		if (triggerGroup == TrigGroup.Exit)
		{
			ExitGroup.Add(dMethodResult);
			resultIndex = ExitGroup.Count - 1;
		}
		else if (triggerGroup == TrigGroup.Stay)
		{
			StayGroup.Add(dMethodResult);
			resultIndex = StayGroup.Count - 1;
		}
		else
		{
			EnterGroup.Add(dMethodResult);
			resultIndex = EnterGroup.Count - 1;
		}
	
		return resultIndex;
	}

	public void RemoveAt(TrigGroup triggerGroup,int index)
	{
		if (index < 0)
			return;

		if (triggerGroup == TrigGroup.Exit)
		{
			if(ExitGroup.Count <= 0)
				return;
			// An index past the end is clamped to the last entry, so index 10 on a three-entry
			// list removes entry 2.
			if (index >= ExitGroup.Count)
				index = ExitGroup.Count - 1;
			ExitGroup.RemoveAt(index);
		}
		else if (triggerGroup == TrigGroup.Stay)
		{
			if(StayGroup.Count <= 0)
				return;
			if(index >= StayGroup.Count)
				index = StayGroup.Count - 1;
			StayGroup.RemoveAt(index);
		}
		else
		{
			if (EnterGroup.Count <= 0)
				return;
			if (index >= EnterGroup.Count)
				index = EnterGroup.Count - 1;
			EnterGroup.RemoveAt(index);
		}
	}

	public void SetEnable(int totalIndex)
	{
		if (totalIndex < 0)
			return;

		// totalIndex counts through Enter, then Stay, then Exit. With 2, 3 and 1 entries, 4 is
		// Stay[2], 5 is Exit[0], and 6 or more does nothing.
		if (totalIndex < EnterGroup.Count)
			EnterGroup[totalIndex].SetEnable(true);
		else if (totalIndex < EnterGroup.Count + StayGroup.Count)
			StayGroup[totalIndex - EnterGroup.Count].SetEnable(true);
		else if(totalIndex < EnterGroup.Count+StayGroup.Count+ExitGroup.Count)
			ExitGroup[totalIndex - (EnterGroup.Count+StayGroup.Count)].SetEnable(true);
	}
	public void SetDisable(int totalIndex)
	{
		if (totalIndex < 0)
			return;

		if (totalIndex < EnterGroup.Count)
			EnterGroup[totalIndex].SetEnable(false);
		else if (totalIndex < EnterGroup.Count + StayGroup.Count)
			StayGroup[totalIndex - EnterGroup.Count].SetEnable(false);
		else if(totalIndex < EnterGroup.Count+StayGroup.Count+ExitGroup.Count)
			ExitGroup[totalIndex - (EnterGroup.Count+StayGroup.Count)].SetEnable(false);
	}



	#endregion
}
