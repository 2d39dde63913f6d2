/*
 * Declares the WCF service contract: Start is one-way and also reachable as an HTTP GET on /start,
 * while ServiceStatus and CheckFlag return replies.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web;
using System.ServiceModel.Channels;
using System.Net.Sockets;


namespace FedrampService
{
    [ServiceContract]
    public interface IFedrampService
    {

        [OperationContract(IsOneWay = true)]
        [WebInvoke(Method = "GET", UriTemplate = "/start")]
        void Start();

        [OperationContract]
        string ServiceStatus();

        [OperationContract]
        bool CheckFlag();

    }

}
