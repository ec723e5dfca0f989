using System.ComponentModel;

// Results of the asynchronous calls of SoftwareRegistrationService (the generated web service
// proxy in CyServiceReference.cs), in the form the wsdl tool gives them. Both calls answer one
// string, so SetRegistrationInfo's arguments are IsRegistered's under their own name.

public class IsRegisteredCompletedEventArgs : AsyncCompletedEventArgs
{
    private readonly object[] results;

    internal IsRegisteredCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
        : base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public string Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[0]));
        }
    }
}

public class SetRegistrationInfoCompletedEventArgs : IsRegisteredCompletedEventArgs
{
    internal SetRegistrationInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
        : base(results, exception, cancelled, userState)
    {
    }
}
