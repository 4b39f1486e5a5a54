/*
 * Result values are built through Create, which sets the flag and the data and adds the message
 * only when one is given. The Async forms wrap that same result in an already completed task and
 * do no asynchronous work.
 */
namespace MyApp.Common.Wrapper;

/// <summary>
/// Outcome of an operation: success flag, messages for the user and the data it produced.
/// </summary>
public class Result<T>
{
    public bool Succeeded { get; set; }
    public List<string> Messages { get; set; } = new();
    public T Data { get; set; } = default!;

    public static Result<T> Success(T data, string? message = null) => Create(true, data, message);
    public static Result<T> Fail(T data, string? message = null) => Create(false, data, message);
    public static Task<Result<T>> SuccessAsync(T data, string? message = null) => Task.FromResult(Success(data, message));
    public static Task<Result<T>> FailAsync(T data, string? message = null) => Task.FromResult(Fail(data, message));

    private static Result<T> Create(bool succeeded, T data, string? message)
    {
        var result = new Result<T> { Succeeded = succeeded, Data = data };
        // A null message leaves Messages empty, and ResultToastModel then shows an empty
        // description.
        if (message != null) result.Messages.Add(message);
        return result;
    }
}
