namespace ErrorHandler.Abstractions;

/// <summary>
/// Error data written to the response as JSON.
/// </summary>
public class ErrorData
{
    public ErrorData()
    {
    }

    public ErrorData(Exception exception)
    {
        Message = exception.Message;
    }

    public string? Message { get; set; }

    public bool Gere { get; set; }
}
