using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

[
    WebServiceBindingAttribute(Name="SoftwareRegistration.cfcSoapBinding", Namespace="http://api"),
    DebuggerStepThroughAttribute(),
    DesignerCategoryAttribute("code")
]
[GeneratedCode("wsdl", "2.0.50727.3038")]
public class SoftwareRegistrationService : System.Web.Services.Protocols.SoapHttpClientProtocol
{
   
    private System.Threading.SendOrPostCallback IsRegisteredOperationCompleted;
    private System.Threading.SendOrPostCallback SetRegistrationInfoOperationCompleted;

    public SoftwareRegistrationService()
    {
        this.Url = "https://registration.example/api/SoftwareRegistration.cfc";
    }

    public event IsRegisteredCompletedEventHandler IsRegisteredCompleted;
    public event SetRegistrationInfoCompletedEventHandler SetRegistrationInfoCompleted;

    [SoapRpcMethodAttribute("", RequestNamespace="http://api", ResponseNamespace="http://api")]
    [return: SoapElementAttribute("IsRegisteredReturn")]
    public string IsRegistered(string accessKey, string username, string password)
    {
        object[] results = this.Invoke("IsRegistered", new object[] {accessKey, username, password});
        return ((string)(results[0]));
    }

    public System.IAsyncResult BeginIsRegistered(string accessKey, string username, string password, System.AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("IsRegistered", new object[] {accessKey, username, password}, callback, asyncState);
    }
  
    public string EndIsRegistered(System.IAsyncResult asyncResult)
    {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
  
    public void IsRegisteredAsync(string accessKey, string username, string password)
    {
        this.IsRegisteredAsync(accessKey, username, password, null);
    }
  
    public void IsRegisteredAsync(string accessKey, string username, string password, object userState)
    {
        if ((this.IsRegisteredOperationCompleted == null))
        {
            this.IsRegisteredOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsRegisteredOperationCompleted);
        }
        this.InvokeAsync("IsRegistered", new object[] {accessKey, username, password}, this.IsRegisteredOperationCompleted, userState);
    }
  
    private void OnIsRegisteredOperationCompleted(object arg)
    {
        if ((this.IsRegisteredCompleted != null))
        {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.IsRegisteredCompleted(this, new IsRegisteredCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
  
    [SoapRpcMethodAttribute("", RequestNamespace="http://api", ResponseNamespace="http://api")]
    [return: SoapElementAttribute("SetRegistrationInfoReturn")]
    public string SetRegistrationInfo(string accessKey, string registrationXML)
    {
        object[] results = this.Invoke("SetRegistrationInfo", new object[] {
                    accessKey,
                    registrationXML});
        return ((string)(results[0]));
    }

    public System.IAsyncResult BeginSetRegistrationInfo(string accessKey, string registrationXML, System.AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("SetRegistrationInfo", new object[] {accessKey, registrationXML}, callback, asyncState);
    }

    public string EndSetRegistrationInfo(System.IAsyncResult asyncResult)
    {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }

    public void SetRegistrationInfoAsync(string accessKey, string registrationXML)
    {
        this.SetRegistrationInfoAsync(accessKey, registrationXML, null);
    }

    public void SetRegistrationInfoAsync(string accessKey, string registrationXML, object userState)
    {
        if ((this.SetRegistrationInfoOperationCompleted == null))
        {
            this.SetRegistrationInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetRegistrationInfoOperationCompleted);
        }
        this.InvokeAsync("SetRegistrationInfo", new object[] {
                    accessKey,
                    registrationXML}, this.SetRegistrationInfoOperationCompleted, userState);
    }

    private void OnSetRegistrationInfoOperationCompleted(object arg)
    {
        if ((this.SetRegistrationInfoCompleted != null))
        {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.SetRegistrationInfoCompleted(this, new SetRegistrationInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    public new void CancelAsync(object userState)
    {
        base.CancelAsync(userState);
    }
}

[GeneratedCode("wsdl", "2.0.50727.3038")]
public delegate void IsRegisteredCompletedEventHandler(object sender, IsRegisteredCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.3038")]
public delegate void SetRegistrationInfoCompletedEventHandler(object sender, SetRegistrationInfoCompletedEventArgs e);
[GeneratedCode("wsdl", "2.0.50727.3038")]
public delegate void doInsertCollectionDataCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
