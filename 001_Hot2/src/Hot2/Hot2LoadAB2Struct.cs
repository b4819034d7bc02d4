using UnityEngine;
using BetterStreamingAssets;
using Cysharp.Threading.Tasks;

namespace Hot2
{
    /// <summary>
    /// Void callback delegates taking zero to five arguments.
    /// </summary>
    public delegate void Hot2EventCallBack();
    public delegate void Hot2EventCallBack<T>(T arg1);
    public delegate void Hot2EventCallBack<T, W>(T arg1, W arg2);
    public delegate void Hot2EventCallBack<T, W, E>(T arg1, W arg2, E arg3);
    public delegate void Hot2EventCallBack<T, W, E, R>(T arg1, W arg2, E arg3, R arg4);
    public delegate void Hot2EventCallBack<T, W, E, R, Y>(T arg1, W arg2, E arg3, R arg4, Y arg5);

    // 加载的资源模式
    public enum Hot2FileMode
    {
        // 资源在PackagesList配置指定的: 平台 和 版本 下载地址, 
        PT = 0,
        // 资源在BigFile的黑匣子文件夹
        HX = 1,
    }

    /// <summary>
    /// 资源文件状态
    /// </summary>
    public enum Hot2FileState
    {
        /// <summary>
        /// Default value: a state field holds None before any load starts.
        /// </summary>
        None,
        /// <summary>
        /// 资源正在加载
        /// </summary>
        Loading,
        /// <summary>
        /// 资源加载失败
        /// </summary>
        Failed,
        /// <summary>
        /// 资源加载完成
        /// </summary>
        Succeeded,
        /// <summary>
        ///  资源文件已缓存
        /// </summary>
        Saved,
    }

    // 加载的网络地址模式
    public enum Hot2WebMode
    {
        // 本地子文件夹
        Local = 0,
        // 在AWS网络服务器
        AWS = 1,
        // 在Packages的Address的地址
        Offline2B = 2,
    }
}
