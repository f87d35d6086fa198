namespace DorriNo.Common.Types
{
    /// <summary>
    /// The body of a plain answer or error, serialized as {"Message": ...}.
    /// </summary>
    public class DefaultMessageResponseDto
    {
        public DefaultMessageResponseDto(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
