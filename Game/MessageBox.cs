using System;
using Boo.Lang;
using UnityEngine;

public enum MessageBoxType
{
	Message,
	OK,
	YN,
	Choose
}

/// <summary>
/// Shows one queued message with the buttons of its type: OK for Message and OK, yes and no for
/// YN, yes, middle and no for Choose. A press hides the box, so MessageManager shows the next
/// message, and then runs the matching callback.
/// </summary>
[Serializable]
public class MessageBox : MonoBehaviour
{
	public exSpriteFont title;
	public exSpriteFont message;
	public CustomButton okBtn;
	public CustomButton yesBtn;
	public CustomButton noBtn;
	public CustomButton midBtn;
	public exSpriteFont textOK;
	public exSpriteFont textYes;
	public exSpriteFont textNo;
	public exSpriteFont textMid;

	public virtual void ShowMessage(MessageData _msg)
	{
		gameObject.SetActive(true);
		title.text = _msg.title;
		message.text = _msg.message;
		bool ok = _msg.type == MessageBoxType.Message || _msg.type == MessageBoxType.OK;
		SetButton(okBtn, textOK, ok, _msg.okFunc);
		SetButton(yesBtn, textYes, !ok, _msg.yesFunc);
		SetButton(noBtn, textNo, !ok, _msg.noFunc);
		SetButton(midBtn, textMid, _msg.type == MessageBoxType.Choose, _msg.midFunc);
	}

	private void SetButton(CustomButton _btn, exSpriteFont _text, bool _show, ICallable _func)
	{
		_btn.gameObject.SetActive(_show);
		_text.gameObject.SetActive(_show);
		_btn.releaseFunc = delegate
		{
			gameObject.SetActive(false);
			if(_func != null)
				_func();
		};
	}
}
