/*
 * Queues dialog requests as MessageData entries and passes them one at a time to a single
 * MessageBox. Each Add method fills an entry, appends it to msgs and at once sets the box's button
 * labels for its type, when it is queued rather than when it is shown. Update calls
 * ShowNextMessage whenever the box is inactive and the queue is not empty, so a new message
 * appears only after the previous one closes. While this component is enabled, DebugMgr messages
 * enter the same queue.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MessageManager : MonoBehaviour
{
	[System.NonSerialized]
	private static MessageManager instance;
	public MessageBox box;
	public List<MessageData> msgs;
	
	public static MessageManager Instance()
	{
		// Finds the scene object on the first call and caches it; the result is null if no such
		// object exists.
		if(instance == null)
			instance = FindObjectOfType(typeof(MessageManager)) as MessageManager;
		return instance;
	}
	
	public virtual void SetYNDisplay(string _yesDisplay, string _noDisplay)
	{
		box.textYes.text = _yesDisplay;
		box.textNo.text = _noDisplay;
	}
	
	public virtual void SetChooseDisplay(string _yesDisplay, string _midDisplay, string _noDisplay)
	{
		box.textYes.text = _yesDisplay;
		box.textMid.text = _midDisplay;
		box.textNo.text = _noDisplay;
	}
	
	public virtual void SetYNDefault()
	{
		box.textYes.text = Language.Get("YES", "Menu");
		box.textNo.text = Language.Get("NO", "Menu");
	}
	
	public virtual void SetOKDefault()
	{
		box.textOK.text = Language.Get("OK", "Menu");
	}
	
	public virtual void SetMidDefault()
	{
		box.textNo.text = Language.Get("NO", "Menu");
		box.textYes.text = Language.Get("YES", "Menu");
		box.textMid.text = "???";
	}
	
	/// <summary>
	/// Choose dialog with yes and middle actions and no "no" action; this matches the five-argument
	/// form called with a null no callback.
	/// </summary>
	public virtual void AddMessage(string _title, string _message, Boo.Lang.ICallable _yesFunc, Boo.Lang.ICallable _midFunc )
	{
		MessageData msg = new MessageData();
		msg.title = _title;
		msg.message = _message;
		msg.yesFunc = _yesFunc;
		msg.noFunc = null;
		msg.midFunc = _midFunc;
		msg.type = MessageBoxType.Choose;
		msgs.Add(msg);
		SetMidDefault();
	}
	
	
	/// <summary>
	/// Watch the argument order here: the no callback comes first, then yes, then middle.
	/// </summary>
	public virtual void AddMessage(string _title, string _message, Boo.Lang.ICallable _noFunc, Boo.Lang.ICallable _yesFunc, Boo.Lang.ICallable _midFunc )
	{
		MessageData msg = new MessageData();
		msg.title = _title;
		msg.message = _message;
		msg.noFunc = _noFunc;
		msg.yesFunc = _yesFunc;
		msg.midFunc = _midFunc;
		msg.type = MessageBoxType.Choose;
		msgs.Add(msg);
		SetMidDefault();
	}
	
	public virtual void AddOKMessage(string _title, string _message, Boo.Lang.ICallable _okFunc)
	{
		MessageData msg = new MessageData();
		msg.title = _title;
		msg.message = _message;
		msg.okFunc = _okFunc;
		msg.type = MessageBoxType.OK;
		msgs.Add(msg);
		SetOKDefault();
	}
	
	public virtual void AddYNMessage(string _title, string _message, Boo.Lang.ICallable _yesFunc, Boo.Lang.ICallable _noFunc)
	{
		MessageData msg = new MessageData();
		msg.title = _title;
		msg.message = _message;
		msg.yesFunc = _yesFunc;
		msg.noFunc = _noFunc;
		msg.type = MessageBoxType.YN;
		msgs.Add(msg);
		SetYNDefault();
	}

	/// <summary>
	/// Yes/no dialog where only the yes button has an action.
	/// </summary>
	public virtual void AddMessage(string _title, string _message, Boo.Lang.ICallable _yesFunc)
	{
		MessageData msg = new MessageData();
		msg.title = _title;
		msg.message = _message;
		msg.yesFunc = _yesFunc;
		msg.noFunc = null;
		msg.type = MessageBoxType.YN;
		msgs.Add(msg);
		SetYNDefault();
	}


	public virtual void AddMessage(string _title, string _message)
	{
		MessageData msg = new MessageData();
		msg.title = _title;
		msg.message = _message;
		// Plain message type, which uses the OK label.
		msg.type = MessageBoxType.Message;
		msgs.Add(msg);
		SetOKDefault();
	}
	
	public virtual void ShowNextMessage()
	{
		// Takes only the first queued entry: it is shown, removed, and the loop is left at once,
		// so the enumerator never moves on after the list has changed.
		foreach(MessageData msg in msgs)
		{
			box.ShowMessage(msg);
			msgs.Remove(msg);
			break;
		}
	}
	
	public virtual void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps a single handler for each enable
		// cycle; if DebugMgr is absent, nothing is hooked.
		if(DebugMgr.Instance != null)
		{
			DebugMgr.Instance.DebugShowMessageEvent+=DebugShowMessage;
		}
	}
	
	public virtual void OnDisable()
	{
		if(DebugMgr.Instance != null)
		{
			DebugMgr.Instance.DebugShowMessageEvent-=DebugShowMessage;
		}
	}

	public virtual void DebugShowMessage(string _message)
	{
		AddMessage("Ooops", _message);
	}
	
	public virtual void Update()
	{
		// An inactive box is taken to mean that no message is on screen.
		if(!box.gameObject.activeInHierarchy && msgs.Count > 0)
		{
			ShowNextMessage();
		}
	}
	
}
