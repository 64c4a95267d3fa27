/*
 * Exception carrying an integer code alongside its message, with factories for codes 400, 401,
 * 404, 409, 500 and 501, matching RpcError's codes where both define them.
 */
namespace MiviDex.Rpc;

public class RpcException : Exception
{
    public RpcException(int code, string message) : base(message)
    {
        Code = code;
    }

    public int Code { get; }

    public static RpcException NotFound(string message) => new(404, message);
    public static RpcException Conflict(string message) => new(409, message);
    public static RpcException Unauthorized(string message) => new(401, message);
    public static RpcException BadRequest(string message) => new(400, message);
    public static RpcException Internal(string message) => new(500, message);
    public static RpcException NotImplemented(string message) => new(501, message);
}
