/*
 * Declares the four WCF operations of the service, each returning a string; Service1 fills these
 * strings with JSON text, including serialized faults.
 */
using System.ServiceModel;

namespace IndesignService
{
    [ServiceContract]
    public interface IService1
    {
        [OperationContract]
        string Login(string emailid, string password);
        [OperationContract]
        string UpdateIndesignFilePath(int id, string filepath);
        [OperationContract]
        string GetCatalogXmlbyName(string catalogName);
        [OperationContract]
        string GetCatalogXmlbyId(int catalogId);
        
    }
}
