/*
 * Wraps one native rigid-body instance per fish as a Unity component: Awake requests the handle,
 * and Dispose or OnDestroy release it once. Most properties are pass-throughs, where a get calls
 * the native getter and caches the result in a private field, and a set stores the value in that
 * field and pushes it to the native side, so the native object holds the real state. Inside this
 * namespace FishRbDll_Wrapper is an alias for global::FishRbDLL, and every call resolves through
 * that type.
 */
using System;
using UnityEngine;
using ValriZo;

namespace UnitySteer2D.Behaviors
{
    using FishRbDll_Wrapper = global::FishRbDLL; // managed stand-in for the native library (stubs/FishRbDll)
    public class FishRigidBody2D : MonoBehaviour
    {
        /// <summary>
        /// Native handle; it is IntPtr.Zero before Awake and after disposal, and every property and
        /// method passes it on as it stands.
        /// </summary>
        private IntPtr _pNativeObject = IntPtr.Zero;

        #region 參數設定
        public const float _LINEARDRAGCOEFFICIENT = 2.5f; //用來模擬流體受阻介質的力道大小
        public const float _ANGULARDRAGCOEFFICIENT = 100; //用來調整魚的轉向靈敏度
        public const float rho = 0.0023769f;  //海水密度
        public const float tol = 0.000000000000001f; // fptr 誤差值
        #endregion

        #region 2D遊戲開發剛體運動參數
        /// <summary>
        /// The private fields from here on only mirror the last value read from or written to the
        /// native instance, so reading one directly can return a stale value.
        /// </summary>
        private float _fMass; // 魚的重量
        private float _fInertia; // 魚的慣性矩
        private float _fInertiaInverse; // 魚的慣性矩的倒數

        private Vector3 _vPosition; // 世界座標位置
        private Vector3 _vShiftPosition; // shift後的座標位置
        private Vector3 _vVelocity; // 速度 軸為世界座標
        private float _fSpeed; // 速度大小 純量

        private float _fOrientation; // 魚的尾巴正方向與世界座標的夾角
        private float _fConvertOrientation; // fOrientation取負: 換成右手座標系 Unity 2d 是右手座標系 為了數學推導 將三維常用的左手座標系換成 右手座標系

        private bool _dragForceFlag = false; // 用來暫時取消水的阻力影響 做擬物效果(暫時沒用)
        #endregion

        #region Unity2d 魚的游動參數
        private float _ThrustForce = 0.0f; // 推進力大小 0~72
        private float _ProjectedArea = 0.0f;// 魚類轉向是阻力需要的參數
        private float _fWidth = 0.0f; // 假Mask範圍 用來計算魚類轉向時需要的阻力參數
        private float _fLength = 0.0f;// 假Mask範圍
        #endregion

        #region 差異之處!! Calc 要阻力和合力矩的變數
        private Vector3 _CD = new Vector3(0, 0, 0);
        private Vector3 _CT = new Vector3(0, 0, 0);
        private Vector3 _CPT = new Vector3(0, 0, 0); // 魚的座標偏轉換矩陣
        private Vector3 _CST = new Vector3(0, 0, 0); // 魚的轉向時阻力矩陣
        private Vector3 _Fa = new Vector3(0, 0, 0); // 魚受到的合力
        private Vector3 _Pa = new Vector3(0, 0, 0); // 魚受到的合力矩
        #endregion

        #region ThrustForce使用參數 此部分為電遙控
        public float AddThrustForce { get; private set; }  //隨著時間增減的推進力
        public float fAddDel { get; private set; }         //推進力刪除區段設定參數
        public Vector3 PThrust { get; private set; }          //線性部分陣列
        public Vector3 SThrust { get; private set; }          //旋轉部分陣列

        /// <summary>
        /// Plain managed auto-properties: unlike the properties in the 參數ChangeToDLL region, they
        /// are never sent to or read from the native instance.
        /// </summary>
        public Vector3 vForces { get; set; }
        public Vector3 vMoment { get; set; }
        #endregion

        #region datarefs data
        /// <summary>
        /// Also managed-only, with no native counterpart.
        /// </summary>
        public Vector3 vVelocityBody { get; set; }
        public Vector3 vAngularVelocity { get; set; }
        
        /// <summary>
        /// One reusable three-element buffer per vector property, filled by the native getters;
        /// reuse avoids an allocation on each read, and since Vector3 is a struct the getters hand
        /// out a copy rather than the buffer itself.
        /// </summary>
        private float[] _vPosition_pos = new float[3];
        private float[] _vVelocity_vel = new float[3];
        private float[] _vCD = new float[3];
        private float[] _vCT = new float[3];
        private float[] _vCPT = new float[3];
        private float[] _vCST = new float[3];
        private float[] _vFa = new float[3];
        private float[] _vPa = new float[3]; 
        #endregion

        #region 參數ChangeToDLL
        /// <summary>
        /// Each get is a native call that refreshes _fMass, and each set updates _fMass and then
        /// pushes it. Every property down to Pa follows this pattern except vShiftPosition and
        /// fConvertOrientation.
        /// </summary>
        public float fMass                                                                // 魚的重 量
        {
            get
            {
                _fMass = FishRbDll_Wrapper.fishDLL_Get_fMass(_pNativeObject);
                return _fMass;
            }

            set
            {
                _fMass = value;
                FishRbDll_Wrapper.fishDLL_Set_fMass(_pNativeObject, _fMass);
            }
        }
        public float fInertia                                                             // 魚的慣性矩
        {
            get
            {
                _fInertia = FishRbDll_Wrapper.fishDLL_Get_fInertia(_pNativeObject);
                return _fInertia;
            }

            set
            {
                _fInertia = value;
                FishRbDll_Wrapper.fishDLL_Set_fInertia(_pNativeObject, _fInertia);
            }
        }
        /// <summary>
        /// Stored separately from fInertia; setting one here does not touch the other's cached
        /// field.
        /// </summary>
        public float fInertiaInverse                                                      // 魚的慣性距倒數
        {
            get
            {
                _fInertiaInverse = FishRbDll_Wrapper.fishDLL_Get_fInertiaInverse(_pNativeObject);
                return _fInertiaInverse;
            }

            set
            {
                _fInertiaInverse = value;
                FishRbDll_Wrapper.fishDLL_Set_fInertiaInverse(_pNativeObject, _fInertiaInverse);
            }
        }
        public Vector3 vPosition                                                          // 世界座標位置
        {
            get
            {
                FishRbDll_Wrapper.fishDLL_Get_vPosition(_pNativeObject, _vPosition_pos);
                _vPosition.x = _vPosition_pos[0];
                _vPosition.y = _vPosition_pos[1];
                _vPosition.z = _vPosition_pos[2];
                return _vPosition;
            }

            set
            {
                _vPosition = value;
                // Sets only the native position; vShiftPosition, which is derived from it,
                // reflects the change on its next read.
                FishRbDll_Wrapper.fishDLL_Set_vPosition(_pNativeObject, _vPosition);
            }
        }
        public Vector3 vShiftPosition
        {
            get
            {
                // The y and z rotations are 0° and leave the result unchanged, so q is a 180° turn
                // about x that maps (x, y, z) to (x, -y, -z).
                float xAngle = 180;
                float yAngle = 0;
                float zAngle = 0;

                Quaternion qx = Quaternion.AngleAxis(xAngle, Vector3.right);
                Quaternion qy = Quaternion.AngleAxis(yAngle, Vector3.up);
                Quaternion qz = Quaternion.AngleAxis(zAngle, Vector3.forward);
                Quaternion q = qx * qy * qz;

                // Computed fresh on every get from the native position, which is read twice here:
                // once for the rotation and once for z.
                _vShiftPosition = q * vPosition;
                // Shifts by half the ocean size and keeps the unrotated z. Example with a 200 by
                // 100 ocean: native (150, 20, 5) rotates to (150, -20, -5) and becomes (50, 30,
                // 5).
                _vShiftPosition = new Vector3(_vShiftPosition.x - (OceanKingGameData.conOceanWidth / 2),
                                                _vShiftPosition.y + (OceanKingGameData.conOceanHeight / 2), vPosition.z);

                return _vShiftPosition;
            }

            set
            {
                _vShiftPosition = value;
            }
        }
        public Vector3 vVelocity                                                         // 速度         軸為世界座標
        {
            get
            {
                FishRbDll_Wrapper.fishDLL_Get_vVelocity(_pNativeObject, _vVelocity_vel);
                _vVelocity.x = _vVelocity_vel[0];
                _vVelocity.y = _vVelocity_vel[1];
                _vVelocity.z = _vVelocity_vel[2];
                return _vVelocity;
            }

            set
            {
                _vVelocity = value;
                FishRbDll_Wrapper.fishDLL_Set_vVelocity(_pNativeObject, _vVelocity);
            }
        }
        public float fSpeed                                                              // 速度大小 純量    公式 fSpeed = abs(vVelocity)     
        {
            get
            {
                _fSpeed = FishRbDll_Wrapper.fishDLL_Get_fSpeed(_pNativeObject);
                return _fSpeed;
            }

            set
            {
                _fSpeed = value;
                FishRbDll_Wrapper.fishDLL_Set_fSpeed(_pNativeObject, _fSpeed);
            }
        }
        public float fOrientation                                  // 魚的尾巴正方向與世界座標的夾角               正前為 -90
        {
            get
            {
                _fOrientation = FishRbDll_Wrapper.fishDLL_Get_fOrientation(_pNativeObject);
                return _fOrientation;
            }

            set
            {
                _fOrientation = value;
                FishRbDll_Wrapper.fishDLL_Set_fOrientation(_pNativeObject, _fOrientation);
            }
        }
        public float fConvertOrientation                                              // fOrientation取負: 換成右手座標系 
        {
            get
            {
                // Negates the current native orientation on every read, e.g. a native value of -90
                // reads as 90.
                _fConvertOrientation = -fOrientation;
                return _fConvertOrientation;
            }

            set
            {
                _fConvertOrientation = value;
            }
        }

        public bool dragForceFlag                                                               // 用來暫時取消水的阻力影響 做擬物效果(暫時沒用)
        {
            get
            {
                // The native functions behind this flag are named disableDragForce; the value is
                // passed through as it is, without inversion.
                _dragForceFlag = FishRbDll_Wrapper.fishDLL_get_disableDragForce(_pNativeObject);
                return _dragForceFlag;
            }
            set
            {
                _dragForceFlag = value;
                FishRbDll_Wrapper.fishDLL_set_disableDragForce(_pNativeObject,_dragForceFlag);
            }
        }
        public float ThrustForce                                                                // 魚的推進 大小
        {
            get
            {
                _ThrustForce = FishRbDll_Wrapper.fishDLL_Get_ThrustForce(_pNativeObject);
                return _ThrustForce;
            }

            set
            {
                _ThrustForce = value;
                FishRbDll_Wrapper.fishDLL_Set_ThrustForce(_pNativeObject, _ThrustForce);
            }
        }
        public float ProjectedArea                                        // 魚類轉向時利用此變數 會影響轉向時的阻力
        {
            get
            {
                _ProjectedArea = FishRbDll_Wrapper.fishDLL_Get_ProjectedArea(_pNativeObject);
                return _ProjectedArea;
            }

            set
            {
                _ProjectedArea = value;
                // Set independently of fWidth and fLength; changing those here does not recompute
                // this value on the managed side.
                FishRbDll_Wrapper.fishDLL_Set_ProjectedArea(_pNativeObject, _ProjectedArea);
            }
        }
        public float fWidth                                                  // 計算ProjectedArea的要素 假Mask範圍
        {
            get
            {
                _fWidth = FishRbDll_Wrapper.fishDLL_Get_fWidth(_pNativeObject);
                return _fWidth;
            }

            set
            {
                _fWidth = value;
                FishRbDll_Wrapper.fishDLL_Set_fWidth(_pNativeObject, _fWidth);
            }
        }
        public float fLength                                                  // 計算ProjectedArea的要素 假Mask範圍
        {
            get
            {
                _fLength = FishRbDll_Wrapper.fishDLL_Get_fLength(_pNativeObject);
                return _fLength;
            }

            set
            {
                _fLength = value;
                FishRbDll_Wrapper.fishDLL_Set_fLength(_pNativeObject, _fLength);
            }
        }
        public Vector3 CD                                        // 線性方向的阻力
        {
            get
            {
                // CD, CT, CPT, CST, Fa and Pa all follow this shape, each with its own buffer.
                FishRbDll_Wrapper.fishDLL_Get_CD(_pNativeObject, _vCD);
                
                _CD.x = _vCD[0];
                _CD.y = _vCD[1];
                _CD.z = _vCD[2];
                return _CD;
            }

            set
            {
                _CD = value;
                FishRbDll_Wrapper.fishDLL_Set_CD(_pNativeObject, _CD);
            }
        }
        public Vector3 CT                                       // 線性方向的推進力
        {
            get
            {
                FishRbDll_Wrapper.fishDLL_Get_CT(_pNativeObject, _vCT);
                
                _CT.x = _vCT[0];
                _CT.y = _vCT[1];
                _CT.z = _vCT[2];
                return _CT;
            }

            set
            {
                _CT = value;
                FishRbDll_Wrapper.fishDLL_Set_CT(_pNativeObject, _CT);
            }
        }
        public Vector3 CPT                                         // 用來計算目前的旋轉角度
        {
            get
            {
                FishRbDll_Wrapper.fishDLL_Get_CPT(_pNativeObject, _vCPT);
                _CPT.x = _vCPT[0];
                _CPT.y = _vCPT[1];
                _CPT.z = _vCPT[2];
                return _CPT;
            }

            set
            {
                _CPT = value;
                FishRbDll_Wrapper.fishDLL_Set_CPT(_pNativeObject, _CPT);
            }
        }
        public Vector3 CST                                         // 旋轉方向的阻力
        {
            get
            {
                FishRbDll_Wrapper.fishDLL_Get_CST(_pNativeObject, _vCST);
                _CST.x = _vCST[0];
                _CST.y = _vCST[1];
                _CST.z = _vCST[2];
                return _CST;
            }

            set
            {
                _CST = value;
                FishRbDll_Wrapper.fishDLL_Set_CST(_pNativeObject, _CST);
            }
        }
        public Vector3 Fa                                          // 魚受到的合力向量
        {
            get
            {
                FishRbDll_Wrapper.fishDLL_Get_Fa(_pNativeObject, _vFa);
                _Fa.x = _vFa[0];
                _Fa.y = _vFa[1];
                _Fa.z = _vFa[2];
                return _Fa;
            }

            set
            {
                _Fa = value;
                FishRbDll_Wrapper.fishDLL_Set_Fa(_pNativeObject, _Fa);
            }
        }
        public Vector3 Pa                                         // 魚受到的合力矩
        {
            get
            {
                FishRbDll_Wrapper.fishDLL_Get_Pa(_pNativeObject, _vPa);
                _Pa.x = _vPa[0];
                _Pa.y = _vPa[1];
                _Pa.z = _vPa[2];
                return _Pa;
            }

            set
            {
                _Pa = value;
                FishRbDll_Wrapper.fishDLL_Set_Pa(_pNativeObject, _Pa);
            }
        }
        #endregion

        #region 遊戲開發剛體運動函式庫

        //自訂
        private void Awake()
        {
            //先請求一個Instance
            _pNativeObject = FishRbDll_Wrapper.CreateInstance();
        }

        public void Dispose()
        {
            // Passes true, so GC.SuppressFinalize runs only on an explicit call.
            Dispose(true);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            //有請求的話就Dispose（這符合RAII的習慣）
            if (_pNativeObject != IntPtr.Zero)
            {
                // Zeroing the handle after release makes later calls no-ops, so an explicit
                // Dispose followed by OnDestroy frees the native instance only once.
                FishRbDll_Wrapper.DisposeInstance(_pNativeObject);
                _pNativeObject = IntPtr.Zero;
            }

            // bDisposing only decides whether GC.SuppressFinalize runs; the native release above
            // happens either way.
            if (bDisposing)
                GC.SuppressFinalize(this);
        }

        void OnDestroy()
        {
            // Passes false, so destruction by Unity releases the instance without calling
            // GC.SuppressFinalize.
            Dispose(false);
        }

        // 角度轉換工具
        public static float DegreesToRadians(float deg)
        {
            // Example: 90 degrees gives 90 × π / 180 ≈ 1.5708 radians.
            return deg * Mathf.PI / 180;
        }

        public static float RadiansToDegrees(float rad)
        {
            // Inverse of DegreesToRadians: π/2 radians gives 90 degrees.
            return rad * 180 / Mathf.PI;
        }

        // 計算魚的旋轉角度 阻力 合力
        public void CalcLoads()
        {
            // Returns nothing; any result stays in the native instance and can only be seen
            // through the properties.
            FishRbDll_Wrapper.fishDLL_CalcLoads(_pNativeObject);
        }

        public void UpdateBodyEuler(double ddt)
        {
            // ddt is forwarded unchanged as a double.
            FishRbDll_Wrapper.fishDLL_UpdateBodyEuler(_pNativeObject,ddt);
        }

        public void memset0()
        {
            // Forwards to the native memset0 on this instance; the cached managed fields are left
            // as they were, so they differ from the native values until the next property read.
            FishRbDll_Wrapper.fishDLL_memset0(_pNativeObject);
        }

        public void reset()
        {
        }
        public void SetAddForce(float AddForce)
        {
            // Forwards AddForce unchanged; there is no managed field or getter for it, so the
            // value cannot be read back through this class.
            FishRbDll_Wrapper.fishDLL_SetAddForce(_pNativeObject,AddForce);
        }


        #endregion
    }

}
