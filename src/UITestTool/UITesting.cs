using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
namespace UITestTool
{
    /// <summary>
    /// Holds the inspector state for picking a component, a method and its parameters to call.
    /// </summary>
    public class UITesting : MonoBehaviour 
    {
        /// <summary>
        /// 插入物件路徑中的一個物件
        /// </summary>
        public bool m_bIsInit = new bool();

        /// <summary>
        /// 提示用字串
        /// </summary>
        public string m_HintString = null;

        /// <summary>
        /// 功能參數
        /// </summary>
        public Object m_TargetParamObj = null;

        /// <summary>
        /// 功能參數
        /// </summary>
        public int m_TargetParamInt = 0;

        /// <summary>
        /// 功能參數
        /// </summary>
        public double m_TargetParamDouble = 0;

        /// <summary>
        /// 功能參數
        /// </summary>
        public float m_TargetParamFloat = 0;

        /// <summary>
        /// 功能參數
        /// </summary>
        public bool m_TargetParamBoolean = false;

        /// <summary>
        /// 組件名稱
        /// </summary>
        public string m_strComponetSelect = string.Empty;

        /// <summary>
        /// Component名稱
        /// </summary>
        public List<string> m_ComponentNameList = new List<string>();

        /// <summary>
        /// Component
        /// </summary>
        public List<System.Type> m_ComponentList = new List<System.Type>();

        /// <summary>
        /// 功能名稱
        /// </summary>
        public string m_strFunctionSelect = string.Empty;

        /// <summary>
        /// 功能行為名稱
        /// </summary>
        public List<string> m_FunctionNameList = new List<string>();

        /// <summary>
        /// 功能行為
        /// </summary>
        public List<MethodInfo> m_FunctionList = new List<MethodInfo>();

        /// <summary>
        /// 功能輸入參數
        /// </summary>
        public string m_TargetParamString = string.Empty;
    }
}
