/*
 * Declares a WCF contract whose operations are served as HTTP GET endpoints. Each URI template
 * binds its braced path segments to the same-named string parameters, and every operation returns
 * a string serialized as JSON.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using FCMWebService.Model;

namespace FCMWebService
{
    [ServiceContract]
    public interface IService1
    {

        [OperationContract]
        [WebGet(UriTemplate = "/CheckLogin/{username}/{password}", ResponseFormat = WebMessageFormat.Json)]
        string CheckLogin(string username, string password);


        /// <summary>
        /// Template variables arrive only as text, so amounts such as money reach the
        /// implementation unparsed.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/AddNewAccount/{money}", ResponseFormat = WebMessageFormat.Json)]
        string AddNewAccount(string money);

        [OperationContract]
        [WebGet(UriTemplate = "/Credit/{id}/{money}", ResponseFormat = WebMessageFormat.Json)]
        string Credit(string id, string money);

        [OperationContract]
        [WebGet(UriTemplate = "/CheckMoney/{id}", ResponseFormat = WebMessageFormat.Json)]
        string CheckMoney(string id);

        [OperationContract]
        [WebGet(UriTemplate = "/Refund/{id}", ResponseFormat = WebMessageFormat.Json)]
        string Refund(string id);

        [OperationContract]
        [WebGet(UriTemplate = "/CheckCredit/{id}", ResponseFormat = WebMessageFormat.Json)]
        string CheckCredit(string id);

        [OperationContract]
        [WebGet(UriTemplate = "/CheckRefund/{id}", ResponseFormat = WebMessageFormat.Json)]
        string CheckRefund(string id);

        /// <summary>
        /// With no template variables, a GET on /CreateID alone invokes this operation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/CreateID", ResponseFormat = WebMessageFormat.Json)]
        string CreateID();

        /// <summary>
        /// A request such as /AddNewTurn/7/50 binds id to "7" and money to "50".
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/AddNewTurn/{id}/{money}", ResponseFormat = WebMessageFormat.Json)]
        string AddNewTurn(string id, string money);
    }
}
