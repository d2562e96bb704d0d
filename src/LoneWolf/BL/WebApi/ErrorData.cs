/*
 * Failure details; StatusCode stays at its default 0 for errors built from exceptions.
 */
using System.Net;

namespace LoneWolf.BL.WebApi
{
    public class ErrorData
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
    }
}
