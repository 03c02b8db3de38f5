// Stand-in for the native FishRbDLL library behind FishRbDll_Wrapper: the same entry points, managed.
// Each instance is a 2D rigid body (body frame: +y is the fish's head). A step sums, in the body
// frame, the thrust along +y (applied at CT), the water drag against the motion (at CD) and the
// steering force Fa (at Pa), then integrates velocity, position, turn rate and
// orientation (degrees, counter-clockwise) with Euler steps, the turning damped implicitly.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public static class FishRbDLL
{
    const float LinearDrag = 2.5f;
    const float AngularDrag = 100f;
    const float Rho = 0.0023769f;
    const float Tol = 0.000000000000001f;

    class Body
    {
        public Vector3 vPosition, vVelocity, CD, CT, CPT, CST, Pa, Fa, vForces, vMoment, vAngularVelocity;
        public float fLength, fWidth, fMass, fInertia, fInertiaInverse, ProjectedArea, ThrustForce, fOrientation, fSpeed, AddForce;
        public bool disableDragForce;
    }

    static Body B(IntPtr p) { return (Body)GCHandle.FromIntPtr(p).Target; }

    static void Put(Vector3 v, float[] a) { a[0] = v.x; a[1] = v.y; a[2] = v.z; }

    static float Cross(Vector3 a, Vector3 b) { return a.x * b.y - a.y * b.x; }

    public static IntPtr CreateInstance() { return GCHandle.ToIntPtr(GCHandle.Alloc(new Body())); }

    public static IntPtr DisposeInstance(IntPtr p) { GCHandle.FromIntPtr(p).Free(); return IntPtr.Zero; }

    public static void fishDLL_Set_vPosition(IntPtr p, Vector3 v) { B(p).vPosition = v; }
    public static void fishDLL_Get_vPosition(IntPtr p, float[] a) { Put(B(p).vPosition, a); }
    public static void fishDLL_Set_vVelocity(IntPtr p, Vector3 v) { B(p).vVelocity = v; }
    public static void fishDLL_Get_vVelocity(IntPtr p, float[] a) { Put(B(p).vVelocity, a); }
    public static void fishDLL_Set_fLength(IntPtr p, float v) { B(p).fLength = v; }
    public static float fishDLL_Get_fLength(IntPtr p) { return B(p).fLength; }
    public static void fishDLL_Set_fWidth(IntPtr p, float v) { B(p).fWidth = v; }
    public static float fishDLL_Get_fWidth(IntPtr p) { return B(p).fWidth; }
    public static void fishDLL_Set_fMass(IntPtr p, float v) { B(p).fMass = v; }
    public static float fishDLL_Get_fMass(IntPtr p) { return B(p).fMass; }
    public static void fishDLL_Set_fInertia(IntPtr p, float v) { B(p).fInertia = v; }
    public static float fishDLL_Get_fInertia(IntPtr p) { return B(p).fInertia; }
    public static void fishDLL_Set_fInertiaInverse(IntPtr p, float v) { B(p).fInertiaInverse = v; }
    public static float fishDLL_Get_fInertiaInverse(IntPtr p) { return B(p).fInertiaInverse; }
    public static void fishDLL_Set_ProjectedArea(IntPtr p, float v) { B(p).ProjectedArea = v; }
    public static float fishDLL_Get_ProjectedArea(IntPtr p) { return B(p).ProjectedArea; }
    public static void fishDLL_Set_CD(IntPtr p, Vector3 v) { B(p).CD = v; }
    public static void fishDLL_Get_CD(IntPtr p, float[] a) { Put(B(p).CD, a); }
    public static void fishDLL_Set_CT(IntPtr p, Vector3 v) { B(p).CT = v; }
    public static void fishDLL_Get_CT(IntPtr p, float[] a) { Put(B(p).CT, a); }
    public static void fishDLL_Set_CPT(IntPtr p, Vector3 v) { B(p).CPT = v; }
    public static void fishDLL_Get_CPT(IntPtr p, float[] a) { Put(B(p).CPT, a); }
    public static void fishDLL_Set_CST(IntPtr p, Vector3 v) { B(p).CST = v; }
    public static void fishDLL_Get_CST(IntPtr p, float[] a) { Put(B(p).CST, a); }
    public static void fishDLL_Set_ThrustForce(IntPtr p, float v) { B(p).ThrustForce = v; }
    public static float fishDLL_Get_ThrustForce(IntPtr p) { return B(p).ThrustForce; }
    public static void fishDLL_Set_fOrientation(IntPtr p, float v) { B(p).fOrientation = v; }
    public static float fishDLL_Get_fOrientation(IntPtr p) { return B(p).fOrientation; }
    public static void fishDLL_Set_Pa(IntPtr p, Vector3 v) { B(p).Pa = v; }
    public static void fishDLL_Get_Pa(IntPtr p, float[] a) { Put(B(p).Pa, a); }
    public static void fishDLL_Set_Fa(IntPtr p, Vector3 v) { B(p).Fa = v; }
    public static void fishDLL_Get_Fa(IntPtr p, float[] a) { Put(B(p).Fa, a); }
    public static void fishDLL_Set_fSpeed(IntPtr p, float v) { B(p).fSpeed = v; }
    public static float fishDLL_Get_fSpeed(IntPtr p) { return B(p).fSpeed; }
    public static void fishDLL_set_disableDragForce(IntPtr p, bool v) { B(p).disableDragForce = v; }
    public static bool fishDLL_get_disableDragForce(IntPtr p) { return B(p).disableDragForce; }
    public static void fishDLL_SetAddForce(IntPtr p, float v) { B(p).AddForce = v; }

    public static void fishDLL_memset0(IntPtr p) { GCHandle h = GCHandle.FromIntPtr(p); h.Target = new Body(); }

    /// <summary>Rotates u counter-clockwise by angle degrees into rotateV.</summary>
    public static void fishDLL_VRotate2D(IntPtr p, float angle, Vector3 u, float[] rotateV) { Put(Rotate(angle, u), rotateV); }

    static Vector3 Rotate(float angle, Vector3 u)
    {
        float r = angle * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
        return new Vector3(u.x * c - u.y * s, u.x * s + u.y * c, 0f);
    }

    /// <summary>Sums the body-frame forces and the turning moment, and turns the forces into the world frame.</summary>
    public static void fishDLL_CalcLoads(IntPtr p)
    {
        Body b = B(p);
        Vector3 force = Vector3.zero;
        float moment = 0f;
        Vector3 local = Rotate(-b.fOrientation, b.vVelocity);
        float speed = local.magnitude;
        if (speed > Tol && !b.disableDragForce)
        {
            Vector3 drag = -local / speed * (0.5f * Rho * speed * speed * b.ProjectedArea * LinearDrag);
            force += drag;
            moment += Cross(b.CD, drag);
        }
        Vector3 thrust = new Vector3(0f, b.ThrustForce + b.AddForce, 0f);
        force += thrust;
        moment += Cross(b.CT, thrust);
        force += b.Fa;
        moment += Cross(b.Pa, b.Fa);
        b.vForces = Rotate(b.fOrientation, force);
        b.vMoment = new Vector3(0f, 0f, moment);
    }

    /// <summary>One explicit Euler step of dt seconds.</summary>
    public static void fishDLL_UpdateBodyEuler(IntPtr p, double dt)
    {
        Body b = B(p);
        float t = (float)dt;
        fishDLL_CalcLoads(p);
        if (b.fMass > 0f)
        {
            b.vVelocity += b.vForces / b.fMass * t;
        }
        b.vPosition += b.vVelocity * t;
        float inverse = b.fInertiaInverse != 0f ? b.fInertiaInverse : (b.fInertia != 0f ? 1f / b.fInertia : 0f);
        b.vAngularVelocity.z = (b.vAngularVelocity.z + b.vMoment.z * inverse * t) / (1f + AngularDrag * t); // turn damping, implicit: stable at any step
        b.fOrientation += b.vAngularVelocity.z * Mathf.Rad2Deg * t;
        b.fSpeed = b.vVelocity.magnitude;
    }
}
