/*
 * Keeps at most one message window open, either the error or the loading one. Show ignores a
 * request for the type already open and closes a window of the other type before opening the new
 * one. Hide and the window's own click both clear Instance. MessageWindowStarter turns the type
 * into the prefab name inside the MessageWindow group.
 */
using UnityEngine;

public class MessageWindowStarter : IWindowStarter {
	private MessageWindowView.MessageType messageType;

	public MessageWindowStarter(MessageWindowView.MessageType messageType) {
		this.messageType = messageType;
	}

	public string GetGroup() {
		return "MessageWindow";
	}
	
	public string GetName() {
		switch(messageType) {
			case MessageWindowView.MessageType.Error:
				return "ErrorWindow";
			case MessageWindowView.MessageType.Loading:
				return "LoadingWindow";

		}
		return string.Empty;
	}
	
	public void SetupModels(ViewController viewController) {
	}
}

public class MessageWindowView : ViewController {
	public enum MessageType {Error, Loading};

	public static MessageWindowView Instance;
	/// <summary>
	/// This is read only while Instance is set, to tell a repeated request apart from a switch to
	/// the other type.
	/// </summary>
	public static MessageType curMessageType;

	public string title;
	public string message;

	public UILabel titleLabel;
	public UILabel messageLabel;

	public MessageWindowView() {
	}

	public override void Init() {
		base.Init();
	}

	public void OnClick() {
		Close();
		Instance = null;
	}

	public static void Show(MessageType messageType) {
		if(Instance != null) {
			if(messageType != curMessageType)
				Instance.Close();
			else
				return;
		}
		curMessageType = messageType;

		Instance = InstancesManager.WindowsManager.CreateWindow<MessageWindowView>(new MessageWindowStarter(messageType)).View;
		Instance.Show();
	}

	public static void Hide() {
		if(Instance != null)
			Instance.Close();
		Instance = null;
	}
}
