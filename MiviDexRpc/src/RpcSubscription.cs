namespace MiviDex.Rpc;

/// <summary>
/// 订阅类, 包含订阅的标签和对应的异步枚举器.
/// </summary>
/// <remarks>
/// 建议直接使用泛型子类 <see cref="RpcSubscription{T}"/>.
/// </remarks>
public class RpcSubscription
{
    /// <summary>
    /// 订阅的标签, 如果标签为 <see cref="string.Empty"/>, 则表示没有标签.
    /// </summary>
    public string Channel { get; }

    /// <summary>
    /// 发布订阅内容的异步枚举器.
    /// </summary>
    public Func<IAsyncEnumerable<object>> Factory { get; }

    /// <summary>
    /// 初始化发布订阅实例.
    /// </summary>
    protected RpcSubscription(string channel, Func<IAsyncEnumerable<object>> factory)
    {
        // An empty channel means the subscription has no label; the parameterless-channel Create
        // overloads always pass string.Empty.
        this.Channel = channel;
        this.Factory = factory;
    }


    /// <summary>
    /// 创建发布订阅实例, 推送的内容类型使用一个泛型类型来约束.
    /// </summary>
    /// <typeparam name="T">发布订阅所推送的内容类型.</typeparam>
    /// <param name="factory">异步枚举器的工厂方法.</param>
    /// <returns>发布订阅实例.</returns>
    public static RpcSubscription Create<T>(Func<IAsyncEnumerable<T>> factory) =>
#pragma warning disable CA1031 // 不捕获常规异常类型
        new(string.Empty, () => CastToEnumerable(factory()));
#pragma warning restore CA1031 // 不捕获常规异常类型

    /// <summary>
    /// 创建发布订阅实例, 推送的内容类型使用一个泛型类型来约束.
    /// </summary>
    /// <typeparam name="T">发布订阅所推送的内容类型.</typeparam>
    /// <param name="factory">异步枚举器的工厂方法.</param>
    /// <param name="channel">指定标签.</param>
    /// <returns>发布订阅实例.</returns>
    public static RpcSubscription Create<T>(string channel, Func<IAsyncEnumerable<T>> factory) =>
#pragma warning disable CA1031 // 不捕获常规异常类型
        new(channel, () => CastToEnumerable(factory()));
#pragma warning restore CA1031 // 不捕获常规异常类型


    /// <summary>
    /// Boxes each T as object so subscriptions of any element type share one Factory signature. The
    /// source is created only when Factory is invoked, so each call yields a fresh, independent
    /// stream.
    /// </summary>
    private static async IAsyncEnumerable<object> CastToEnumerable<T>(
        IAsyncEnumerable<T> source,
        [System.Runtime.CompilerServices.EnumeratorCancellation]
        CancellationToken ct = default)
    {
        // WithCancellation passes the consumer's token to the source, so stopping the subscription
        // also stops the source enumeration instead of only this wrapper.
        await foreach (T item in source.WithCancellation(ct))
            yield return item!;
    }
}


/// <summary>
/// 订阅类, 包含订阅的标签和对应的异步枚举器.
/// </summary>
/// <typeparam name="T">需要包含的订阅的数据类型.</typeparam>
public class RpcSubscription<T> : RpcSubscription
{
    /// <summary>
    /// Private so instances of this type come only from Create, which always wraps the typed
    /// source; a raw object stream cannot be passed in.
    /// </summary>
    private RpcSubscription(string channel, Func<IAsyncEnumerable<object>> factory)
        : base(channel, factory) { }


    /// <summary>
    /// 创建发布订阅实例, 推送的内容类型使用一个泛型类型来约束.
    /// </summary>
    /// <param name="factory">异步枚举器的工厂方法.</param>
    /// <returns>发布订阅实例.</returns>
    public static RpcSubscription<T> Create(Func<IAsyncEnumerable<T>> factory) =>
#pragma warning disable CA1031 // 不捕获常规异常类型
        new(string.Empty, () => CastToObject(factory()));
#pragma warning restore CA1031 // 不捕获常规异常类型

    /// <summary>
    /// 创建发布订阅实例, 推送的内容类型使用一个泛型类型来约束.
    /// </summary>
    /// <param name="factory">异步枚举器的工厂方法.</param>
    /// <param name="channel">指定标签.</param>
    /// <returns>发布订阅实例.</returns>
    public static RpcSubscription<T> Create(string channel, Func<IAsyncEnumerable<T>> factory) =>
#pragma warning disable CA1031 // 不捕获常规异常类型
        new(channel, () => CastToObject(factory()));
#pragma warning restore CA1031 // 不捕获常规异常类型


    /// <summary>
    /// Same wrapping as the base class helper, but bound to the class's T so the typed Create
    /// overloads need no extra type argument.
    /// </summary>
    private static async IAsyncEnumerable<object> CastToObject(
         IAsyncEnumerable<T> source,
         [System.Runtime.CompilerServices.EnumeratorCancellation]
         CancellationToken ct = default)
    {
        await foreach (T item in source.WithCancellation(ct))
            yield return item!;
    }
}
