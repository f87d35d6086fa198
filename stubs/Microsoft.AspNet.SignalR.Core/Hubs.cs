// Stand-in for Microsoft.AspNet.SignalR (Core): GlobalHost, typed hubs, hub contexts, clients and groups.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// Delivers typed hub client calls to open streaming connections instead of to SignalR's own
    /// transport. GetHubContext gives a context named after the hub class. Groups.Add and Remove
    /// set or clear a "hub.group" key on a connection, and Group picks connections by that key.
    /// Each method called on a client proxy is written as one JSON event to every connection the
    /// filter selects.
    /// </summary>
    public static class GlobalHost
    {
        /// <summary>
        /// This resolver starts empty, so GetService gives null for any type that was never
        /// registered. SignalR's default resolver comes with its own services, such as a
        /// JsonSerializer, already registered.
        /// </summary>
        public static IDependencyResolver DependencyResolver { get; } = new DefaultDependencyResolver();

        public static IConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    public interface IDependencyResolver
    {
        object GetService(Type serviceType);
        void Register(Type serviceType, Func<object> activator);
    }

    internal class DefaultDependencyResolver : IDependencyResolver
    {
        private readonly ConcurrentDictionary<Type, Func<object>> activators = new ConcurrentDictionary<Type, Func<object>>();

        public object GetService(Type serviceType)
        {
            Func<object> activator;
            return activators.TryGetValue(serviceType, out activator) ? activator() : null;
        }

        public void Register(Type serviceType, Func<object> activator)
        {
            activators[serviceType] = activator;
        }
    }

    /// <summary>A hub; browsers only receive the calls made on its context's clients.</summary>
    public abstract class Hub<T> where T : class
    {
    }

    public interface IConnectionManager
    {
        IHubContext<TClient> GetHubContext<THub, TClient>() where THub : Hub<TClient> where TClient : class;
    }

    public interface IHubContext<T> where T : class
    {
        IHubConnectionContext<T> Clients { get; }
        IGroupManager Groups { get; }
    }

    public interface IHubConnectionContext<T> where T : class
    {
        T All { get; }
        T Group(string groupName);
    }

    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);
        Task Remove(string connectionId, string groupName);
    }

    /// <summary>The open streaming connections; a hub's groups are kept as "hub.group" on each connection.</summary>
    internal class ConnectionManager : IConnectionManager
    {
        internal static readonly ConcurrentDictionary<string, Connection> Connections = new ConcurrentDictionary<string, Connection>();

        public IHubContext<TClient> GetHubContext<THub, TClient>() where THub : Hub<TClient> where TClient : class
        {
            return new HubContext<TClient>(typeof(THub).Name);
        }
    }

    internal class HubContext<T> : IHubContext<T>, IHubConnectionContext<T>, IGroupManager where T : class
    {
        private readonly string hub;

        public HubContext(string hub)
        {
            this.hub = hub;
        }

        public IHubConnectionContext<T> Clients => this;
        public IGroupManager Groups => this;
        public T All => ClientProxy.For<T>(hub, c => true);

        public T Group(string groupName)
        {
            return ClientProxy.For<T>(hub, c => c.Groups.ContainsKey(hub + "." + groupName));
        }

        public Task Add(string connectionId, string groupName)
        {
            Connection connection;
            if (ConnectionManager.Connections.TryGetValue(connectionId, out connection))
            {
                connection.Groups[hub + "." + groupName] = true;
            }
            return Task.CompletedTask;
        }

        public Task Remove(string connectionId, string groupName)
        {
            Connection connection;
            bool removed;
            if (ConnectionManager.Connections.TryGetValue(connectionId, out connection))
            {
                connection.Groups.TryRemove(hub + "." + groupName, out removed);
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Implements a client interface: each call becomes {"H":hub,"M":method,"A":[args]} (the
    /// arguments written by the JsonSerializer registered at GlobalHost.DependencyResolver) and is
    /// sent to every open connection the filter selects.
    /// </summary>
    internal class ClientProxy : RealProxy
    {
        private readonly string hub;
        private readonly Func<Connection, bool> filter;

        private ClientProxy(Type type, string hub, Func<Connection, bool> filter) : base(type)
        {
            this.hub = hub;
            this.filter = filter;
        }

        public static T For<T>(string hub, Func<Connection, bool> filter)
        {
            return (T)new ClientProxy(typeof(T), hub, filter).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var serializer = (JsonSerializer)GlobalHost.DependencyResolver.GetService(typeof(JsonSerializer)) ?? JsonSerializer.CreateDefault();
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text))
            {
                writer.WriteStartObject();
                writer.WritePropertyName("H");
                writer.WriteValue(hub);
                writer.WritePropertyName("M");
                writer.WriteValue(call.MethodName);
                writer.WritePropertyName("A");
                serializer.Serialize(writer, call.Args);
                writer.WriteEndObject();
            }
            foreach (var connection in ConnectionManager.Connections.Values.Where(filter))
            {
                connection.Send(text.ToString());
            }
            var result = ((MethodInfo)call.MethodBase).ReturnType == typeof(Task) ? Task.CompletedTask : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
