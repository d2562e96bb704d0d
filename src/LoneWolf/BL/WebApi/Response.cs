/*
 * Success means no Error is set; the generic form also carries a Data result.
 */
namespace LoneWolf.BL.WebApi
{
    public class Response
    {
        public bool IsSuccessful => Error == null;
        public ErrorData Error { get; set; }
    }

    public class Response<T> : Response
    {
        public T Data { get; set; }
    }
}
