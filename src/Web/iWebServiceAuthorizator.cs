/*
 * Contract for logging into a web service with access flags given as enum values, and for exposing
 * whether authorization succeeded.
 */
using Kindler.Web.VK;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Kindler.Web
{
    public interface iWebServiceAuthorizator
    {
        Task<bool> AuthAsync( string login, string password, params Enum[] accessFlags );

        bool IsAuthorized { get; }
    }
}
