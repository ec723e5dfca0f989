using System;
using System.Net.Cache;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name = "DataCollection.cfcSoapBinding", Namespace = "http://api.mycases")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
public class DataCollectionService : System.Web.Services.Protocols.SoapHttpClientProtocol
{

    private System.Threading.SendOrPostCallback doInsertCollectionDataOperationCompleted;

    public DataCollectionService()
    {
        this.Url = "https://secure.contoso.example/api/DataCollection.cfc";
    }

    public event doInsertCollectionDataCompletedEventHandler doInsertCollectionDataCompleted;

    [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://api.mycases", ResponseNamespace = "http://api.mycases")]
    public void doInsertCollectionData(string key, string filename, [System.Xml.Serialization.SoapElementAttribute(DataType = "base64Binary")] byte[] data)
    {
        this.Invoke("doInsertCollectionData", new object[] {
                    key,
                    filename,
                    data});
    }

    public System.IAsyncResult BegindoInsertCollectionData(string key, string filename, byte[] data, System.AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("doInsertCollectionData", new object[] {
                    key,
                    filename,
                    data}, callback, asyncState);
    }

    public void EnddoInsertCollectionData(System.IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void doInsertCollectionDataAsync(string key, string filename, byte[] data)
    {
        this.doInsertCollectionDataAsync(key, filename, data, null);
    }

    public void doInsertCollectionDataAsync(string key, string filename, byte[] data, object userState)
    {
        if ((this.doInsertCollectionDataOperationCompleted == null))
        {
            this.doInsertCollectionDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OndoInsertCollectionDataOperationCompleted);
        }
        this.InvokeAsync("doInsertCollectionData", new object[] {
                    key,
                    filename,
                    data}, this.doInsertCollectionDataOperationCompleted, userState);
    }

    private void OndoInsertCollectionDataOperationCompleted(object arg)
    {
        if ((this.doInsertCollectionDataCompleted != null))
        {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.doInsertCollectionDataCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    public new void CancelAsync(object userState)
    {
        base.CancelAsync(userState);
    }
}
