using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
namespace KactusDiscovery
{
    /// <summary>
    /// Opens the WCF client channel to the application server's service. valueA is the server's
    /// host:port and valueB the service's path, so the address is net.tcp://{valueA}/{valueB}.
    /// The contract requires a session, and the login lives on it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            TiposConocidos.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Mono's WCF formatter does not hand an operation's KnownTypes to the serializer for
    /// synchronous operations, so an object[] inside an object argument or result fails. This
    /// serializer behavior passes them; the client and the server put it on every operation.
    /// </summary>
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        OperationDescription operacion;

        TiposConocidos(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operacion.KnownTypes);
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription op in endpoint.Contract.Operations)
            {
                op.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                op.Behaviors.Add(new TiposConocidos(op));
            }
        }
    }
}
