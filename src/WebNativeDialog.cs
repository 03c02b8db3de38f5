/*
 * WebNativeDialog reports that no dialog exists: setup does nothing, and its queries return false,
 * false and an empty string. NGUIWebGLNativeInputField adds nothing to UIInput.
 */
using UnityEngine;

public class NGUIWebGLNativeInputField : UIInput
{
}

public class WebNativeDialog
{
	public static void SetUpOverlayDialog(string defaultValue, string placeholderText, int textMaxLength, string OKBtnText)
	{
	}

	public static bool IsOverlayDialogActive()
	{
		return false;
	}

	public static bool IsOverlayDialogCanceled()
	{
		return false;
	}

	public static string GetOverlayDialogValue()
	{
		return string.Empty;
	}
}
