/*
 * Exposes the service operations as JSON strings built from stored-procedure results. Service1
 * passes each call to SqlService, which runs a named procedure and returns a DataSet. Service1
 * then turns the first table into a list of column-name-to-value dictionaries and serializes it
 * with Json.NET. Login must get a user id from the login procedure before it can fetch pending
 * catalogs. The catalog and update operations return a serialized FaultException on error, while
 * Login lets exceptions propagate.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace IndesignService
{
    public class Service1 : IService1
    {
        /// <summary>
        /// One SqlService instance serves every call on this Service1 object.
        /// </summary>
        private SqlService objSqlService = new SqlService();
        public string Login(string emailid, string password)
        {
            string response = string.Empty;
            List<Dictionary<string, object>> lstDictList = new List<Dictionary<string, object>>();

            try
            {
                DataSet dsLogin = objSqlService.Login(emailid, password);
                // Only the first cell of the first row is read; an empty result table makes
                // Rows[0] throw, and the catch below rethrows that exception.
                if (dsLogin.Tables[0].Rows[0][0].ToString() == "-21" || dsLogin.Tables[0].Rows[0][0].ToString() == "-11")//invalid login
                {
                    // The fault is serialized into the returned string rather than thrown, so
                    // callers must inspect the body; Description stays null.
                    response = JsonConvert.SerializeObject(new System.ServiceModel.FaultException<FaultExceptions>(new FaultExceptions()
                    {
                        Code = "Invaild Login",
                        Message = "Invalid Username and Password",
                    }));
                    return response;
                }

                // Any other first-cell value is taken as the user id, so a value of 42 becomes
                // GetPendingCatalogs(42); a non-numeric value makes Convert.ToInt32 throw.
                DataSet dsCatalogs = objSqlService.GetPendingCatalogs(Convert.ToInt32(dsLogin.Tables[0].Rows[0][0]));
                // When this check fails, the list stays empty and the response is the JSON array
                // [].
                if (B2Sell.Common.Utility.ValidateDataTable(dsCatalogs.Tables[0]))
                {
                    var dt = dsCatalogs.Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>();

                        foreach (DataColumn col in dt.Columns)
                        {
                            // Each row becomes one dictionary keyed by column name, so columns Id
                            // and Name give objects like {"Id":1,"Name":"x"}.
                            dict.Add(col.ColumnName, row[col]);
                        }
                        lstDictList.Add(dict);
                    }
                }
                response = JsonConvert.SerializeObject(lstDictList);
            }
            catch (Exception)
            {
                // Unlike the other operations, Login rethrows, so database and parsing errors
                // reach the caller as exceptions and not as fault JSON.
                throw;
            }
            return response;
        }

        public string GetCatalogXmlbyName(string catalogName)
        {
            
            try
            {
                List<Dictionary<string, object>> lstDictList = new List<Dictionary<string, object>>();

                DataSet dsCatalogs = objSqlService.GetCatalogXmlbyName(catalogName);
                if (B2Sell.Common.Utility.ValidateDataTable(dsCatalogs.Tables[0]))
                {
                    var dt = dsCatalogs.Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>();

                        foreach (DataColumn col in dt.Columns)
                        {
                            dict.Add(col.ColumnName, row[col]);
                        }

                        // The result must have an XmlFileName column; without it this lookup
                        // throws and the caller gets the Internal Error fault.
                        var filename = dict["XmlFileName"];
                        // Removing the request's local path from its absolute URI leaves scheme,
                        // host and port, so the URL becomes that base plus /data/ plus the file
                        // name, e.g. base/data/cat1.xml; if HttpContext.Current is null, the
                        // exception is caught below.
                        var fileurl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.Replace(System.Web.HttpContext.Current.Request.Url.LocalPath,"") +"/data/" + filename;
                        // Add throws if the table already has a FileUrl column, and that also ends
                        // in the fault response.
                        dict.Add("FileUrl", fileurl);

                        lstDictList.Add(dict);
                    }
                }
                return JsonConvert.SerializeObject(lstDictList);
            }
            catch (Exception)
            {
                // Any exception in lookup, flattening or URL building ends here and is returned as
                // an Internal Error fault without the exception details.
                return JsonConvert.SerializeObject(new System.ServiceModel.FaultException<FaultExceptions>(new FaultExceptions()
                {
                    Code = "Internal Error",
                    Message = "The request could not be processed",
                }));
            }
       }
        /// <summary>
        /// Same flow as GetCatalogXmlbyName, but the rows come from the procedure keyed by numeric
        /// catalog id.
        /// </summary>
        public string GetCatalogXmlbyId(int catalogId)
        {

            try
            {
                List<Dictionary<string, object>> lstDictList = new List<Dictionary<string, object>>();

                DataSet dsCatalogs = objSqlService.GetCatalogXmlbyId(catalogId);
                if (B2Sell.Common.Utility.ValidateDataTable(dsCatalogs.Tables[0]))
                {
                    var dt = dsCatalogs.Tables[0];
                    foreach (DataRow row in dt.Rows)
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>();

                        foreach (DataColumn col in dt.Columns)
                        {
                            dict.Add(col.ColumnName, row[col]);
                        }
                        var filename = dict["XmlFileName"];
                        var fileurl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri.Replace(System.Web.HttpContext.Current.Request.Url.LocalPath,"") +"/data/" + filename;
                        dict.Add("FileUrl", fileurl);
                        lstDictList.Add(dict);
                    }
                }
                return JsonConvert.SerializeObject(lstDictList);
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new System.ServiceModel.FaultException<FaultExceptions>(new FaultExceptions()
                {
                    Code = "Internal Error",
                    Message = "The request could not be processed",
                }));
            }
        }

        public string UpdateIndesignFilePath(int id, string filepath)
        {
            try
            {
                string response = "file Updated";

                objSqlService.UpdateIndesignFilePath(id, filepath);
              
                // Serializing a plain string gives a quoted JSON string, so the caller receives
                // "file Updated" with the quotes; the procedure's DataSet is discarded.
                return JsonConvert.SerializeObject(response);
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new System.ServiceModel.FaultException<FaultExceptions>(new FaultExceptions()
                {
                    Code = "Internal Error",
                    Message = "The request could not be processed",
                }));
            }
        }
    }

    #region SqlService

    /// <summary>
    /// Each method opens a new DBManager in a using block, so it is disposed after the query, maps
    /// parameter names to values in a Hashtable, and runs the procedure named by one of the
    /// constants.
    /// </summary>
    public class SqlService
    {
        /// <summary>
        /// Both fields are overwritten on every call, so they hold only the most recent query's
        /// manager and parameters.
        /// </summary>
        private B2Sell.DL.DBManager objManager;
        private System.Collections.Hashtable objTable;
        private const string SHOPPERLOGIN = "core.Login";
        private const String GETPENDINGCATALOGXML = "indesign.GetPendingCatalogXML";
        private const String UPDATEINDESIGNFILEPATH = "indesign.UpdateIndesignFilePath";
        private const String GETPENDINGCATALOGS = "indesign.GetPendingCatalogs";
        private const String GETCATALOGXMLBYNAME = "indesign.GetCatalogXmlbyName";
        private const String GETCATALOGXMLBYID = "indesign.GetCatalogXmlbyId";


        public DataSet Login(string emailid, string password)
        {
            using (objManager = new B2Sell.DL.DBManager(B2Sell.DL.Application.Window))
            {
                objTable = new System.Collections.Hashtable();
                objTable.Add("@emailid", emailid);
                // A null or empty password is sent as an empty string; any other password is
                // encrypted before it is sent.
                if (string.IsNullOrEmpty(password))
                {
                    objTable.Add("@password", "");
                }
                else
                {
                    objTable.Add("@password", B2Sell.Common.P21_EncryptDecrypt.EncryptString(password));
                }
                // Provider and UserName are always sent as empty strings, so the procedure
                // receives all four parameters.
                objTable.Add("@Provider", string.Empty);
                objTable.Add("@UserName", string.Empty);
                return objManager.ExecuteQuery(SHOPPERLOGIN, objTable);
            }
        }

        public DataSet GetPendingCatalogXML(int userId)
        {
            using (objManager = new B2Sell.DL.DBManager(B2Sell.DL.Application.Window))
            {
                objTable = new System.Collections.Hashtable();
                objTable.Add("@UserId", userId);
                return objManager.ExecuteQuery(GETPENDINGCATALOGXML, objTable);
            }
        }

        public DataSet UpdateIndesignFilePath(int id, string filepath)
        {
            using (objManager = new B2Sell.DL.DBManager(B2Sell.DL.Application.Window))
            {
                objTable = new System.Collections.Hashtable();
                objTable.Add("@Id", id);
                objTable.Add("@FilePath", filepath);
                return objManager.ExecuteQuery(UPDATEINDESIGNFILEPATH, objTable);
            }
        }

        public DataSet GetPendingCatalogs(int userId)
        {
            using (objManager = new B2Sell.DL.DBManager(B2Sell.DL.Application.Window))
            {
                objTable = new System.Collections.Hashtable();
                objTable.Add("@userId", userId);
                return objManager.ExecuteQuery(GETPENDINGCATALOGS, objTable);
            }
        }
        public DataSet GetCatalogXmlbyName(string name)
        {
            using (objManager = new B2Sell.DL.DBManager(B2Sell.DL.Application.Window))
            {
                objTable = new System.Collections.Hashtable();
                objTable.Add("@Name", name);
                return objManager.ExecuteQuery(GETCATALOGXMLBYNAME, objTable);
            }
        }
        public DataSet GetCatalogXmlbyId(int Id)
        {
            using (objManager = new B2Sell.DL.DBManager(B2Sell.DL.Application.Window))
            {
                objTable = new System.Collections.Hashtable();
                objTable.Add("@Id",Id);
                return objManager.ExecuteQuery(GETCATALOGXMLBYID, objTable);
            }
        }
    }

    #endregion
}
