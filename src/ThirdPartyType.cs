using UnityEngine;

public enum ThirdPartyType
{
        /// <summary>
        /// 訪客
        /// </summary>
        GUEST = 0,

        /// <summary>
        /// 小熊臉書
        /// </summary>
        FACEBOOK = 1,

        /// <summary>
        /// 小熊推特
        /// </summary>
        TWITTER = 2,
        /// <summary>
        /// 其他臉書
        /// </summary>
        FACEBOOK_OTHER = 3,
        /// <summary>
        /// Q
        /// </summary>
        QQ = 4,
        /// <summary>
        /// DALVEREX
        /// </summary>
        DALVEREX = 5,
        /// <summary>
        /// 微信
        /// </summary>
        WECHAT = 6,
        GOOGLE = 7,
}
