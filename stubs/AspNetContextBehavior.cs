// Stand-in for two things that IIS gives WCF in ASP.NET compatibility mode and Mono's WCF lacks:
// - HttpContext.Current in each operation: where the host left it null, an HttpContext is built from
//   the address that the client called, set on the operation's own thread and cleared after it;
// - Newtonsoft.Json writing FaultException types, whose FaultException<T>.GetObjectData throws on Mono:
//   they are written by their public properties, and every other type as before.
// Registered in Web.config as the service behaviour <aspNetContext />.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;

namespace IndesignService.Stubs
{
    public class AspNetContextElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(AspNetContextBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new AspNetContextBehavior();
        }
    }

    public class AspNetContextBehavior : IServiceBehavior, ICallContextInitializer
    {
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings { ContractResolver = new FaultContractResolver() };
            foreach (ChannelDispatcher objChannel in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher objEndpoint in objChannel.Endpoints)
                {
                    foreach (DispatchOperation objOperation in objEndpoint.DispatchRuntime.Operations)
                    {
                        objOperation.CallContextInitializers.Add(this);
                    }
                }
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
        {
            if (HttpContext.Current != null)
            {
                return false;
            }
            Uri url = message.Headers.To;
            HttpContext.Current = new HttpContext(new HttpRequest("", url.GetLeftPart(UriPartial.Path), url.Query.TrimStart('?')), new HttpResponse(TextWriter.Null));
            return true;
        }

        public void AfterInvoke(object correlationState)
        {
            if ((bool)correlationState)
            {
                HttpContext.Current = null;
            }
        }
    }

    public class FaultContractResolver : DefaultContractResolver
    {
        protected override JsonContract CreateContract(Type objectType)
        {
            return typeof(FaultException).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
        }
    }
}
