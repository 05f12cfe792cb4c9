/*
 * One queued dialog: its box type, title, text and a callback for each button.
 */
using UnityEngine;

[System.Serializable]
public class MessageData
{
	public MessageBoxType type;
	public string title;
	public string message;
	public Boo.Lang.ICallable yesFunc;
	public Boo.Lang.ICallable noFunc;
	public Boo.Lang.ICallable okFunc;
	public Boo.Lang.ICallable midFunc;
}
