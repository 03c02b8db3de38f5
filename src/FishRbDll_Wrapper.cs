/*
 * Declares P/Invoke entry points into the native FishRbDLL library. CreateInstance returns an
 * opaque handle that every other function takes as its first argument, and DisposeInstance
 * releases it, so a handle must be created before use and not used after disposal. Setters pass a
 * scalar or a Vector3 by value. Vector getters copy their result into a float array supplied by
 * the caller, while scalar and bool getters return the value directly.
 */
using UnityEngine;
using System.Runtime.InteropServices;


/// <summary>
/// Holds only static extern declarations and keeps no state, so ownership of each handle lies
/// entirely with the caller.
/// </summary>
public class FishRbDll_Wrapper {

	/// <summary>
	/// The library name is resolved by the platform loader, for example FishRbDLL.dll on Windows;
	/// if it cannot be found, the first call throws DllNotFoundException.
	/// </summary>
	[DllImport("FishRbDLL")]
	public static extern System.IntPtr CreateInstance();

	[DllImport("FishRbDLL")]
	public static extern System.IntPtr DisposeInstance(System.IntPtr pSharpInstance);
	/// <summary>
	/// Vector3 is a blittable struct of three floats, so it crosses the boundary by value as x, y
	/// and z in that order.
	/// </summary>
	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_vPosition(System.IntPtr pSharpInstance, Vector3 vPosition);

	/// <summary>
	/// A float array is blittable and pinned for the duration of the call, so values the native
	/// side writes into it are visible to the caller afterwards; the caller owns the array and
	/// reads the result from it.
	/// </summary>
	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_vPosition(System.IntPtr pSharpInstance, float[] pos);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_vVelocity(System.IntPtr pSharpInstance, Vector3 vVelocity);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_vVelocity(System.IntPtr pSharpInstance, float[] vel);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_fLength(System.IntPtr pSharpInstance, float fLength);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_fLength(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_fWidth(System.IntPtr pSharpInstance, float fWidth);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_fWidth(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_fMass(System.IntPtr pSharpInstance, float fMass);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_fMass(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_fInertia(System.IntPtr pSharpInstance, float fInertia);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_fInertia(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_fInertiaInverse(System.IntPtr pSharpInstance, float fInertiaInverse);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_fInertiaInverse(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_ProjectedArea(System.IntPtr pSharpInstance, float ProjectedArea);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_ProjectedArea(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_CD(System.IntPtr pSharpInstance, Vector3 CD);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_CD(System.IntPtr pSharpInstance, float[] CD);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_CT(System.IntPtr pSharpInstance, Vector3 CT);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_CT(System.IntPtr pSharpInstance, float[] CT);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_CPT(System.IntPtr pSharpInstance, Vector3 CPT);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_CPT(System.IntPtr pSharpInstance, float[] CPT);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_CST(System.IntPtr pSharpInstance, Vector3 CST);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_CST(System.IntPtr pSharpInstance, float[] CST);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_ThrustForce(System.IntPtr pSharpInstance, float ThrustForce);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_ThrustForce(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_fOrientation(System.IntPtr pSharpInstance, float fOrientation);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_fOrientation(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_Pa(System.IntPtr pSharpInstance, Vector3 Pa);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_Pa(System.IntPtr pSharpInstance, float[] Pa);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_Fa(System.IntPtr pSharpInstance, Vector3 Fa);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Get_Fa(System.IntPtr pSharpInstance, float[] Fa);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_Set_fSpeed(System.IntPtr pSharpInstance, float fSpeed);

	[DllImport("FishRbDLL")]
	public static extern float fishDLL_Get_fSpeed(System.IntPtr pSharpInstance);

	/// <summary>
	/// bool uses the default marshalling, a 4-byte Win32 BOOL, both for the setter argument and for
	/// the getter's return value.
	/// </summary>
	[DllImport("FishRbDLL")]
	public static extern void fishDLL_set_disableDragForce(System.IntPtr pSharpInstance, bool dragForceFlag);
	[DllImport("FishRbDLL")]
	public static extern bool fishDLL_get_disableDragForce(System.IntPtr pSharpInstance);

	[DllImport("FishRbDLL")]
	public static extern void fishDLL_CalcLoads(System.IntPtr pSharpInstance);
	/// <summary>
	/// dt is a double, while every other scalar in these declarations is a float.
	/// </summary>
	[DllImport("FishRbDLL")]
	public static extern void fishDLL_UpdateBodyEuler(System.IntPtr pSharpInstance, double dt);
	
	[DllImport("FishRbDLL")]
	public static extern void fishDLL_SetAddForce(System.IntPtr pSharpInstance, float AddForce);
	
	[DllImport("FishRbDLL")]
	public static extern void fishDLL_memset0(System.IntPtr pSharpInstance);

	/// <summary>
	/// Takes angle and u by value and fills rotateV; it is the only function besides the getters
	/// that writes into an array.
	/// </summary>
	[DllImport("FishRbDLL")]
	public static extern void fishDLL_VRotate2D(System.IntPtr pSharpInstance, float angle, Vector3 u, float[] rotateV);

}
