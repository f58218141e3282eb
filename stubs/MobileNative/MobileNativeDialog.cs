// Stand-in for the mobile native dialogs plug-in (MobileNativeDialog, MobileNativeMessage,
// MNDialogResult), which needs a phone: the dialog is written to the log and the host answers it.
using System;
using UnityEngine;

public enum MNDialogResult { YES, NO }

public class MobileNativeDialog
{
	/// <summary>The dialog waiting for the host's answer, if any.</summary>
	public static MobileNativeDialog Pending;

	public event Action<MNDialogResult> OnComplete;

	public MobileNativeDialog(string title, string message)
	{
		Debug.Log("Dialog: " + title + " | " + message.Replace("\n", " "));
		Pending = this;
	}

	/// <summary>The host's answer to the pending dialog; false when none waits.</summary>
	public static bool Answer(MNDialogResult result)
	{
		MobileNativeDialog dialog = Pending;
		Pending = null;
		if (dialog == null) return false;
		if (dialog.OnComplete != null) dialog.OnComplete(result);
		return true;
	}
}

public class MobileNativeMessage
{
	public MobileNativeMessage(string title, string message)
	{
		Debug.Log("Message: " + title + " | " + message);
	}
}
