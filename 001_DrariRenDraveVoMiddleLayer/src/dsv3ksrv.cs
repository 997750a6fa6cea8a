// SOAP client proxy for the DSVision matrix service (urn:dsv3k), with the calls
// MinicomController makes.

[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:dsv3k")]
public enum cDevType {
    cDevTypeRemoteAny,
    cDevTypeRemoteS,
    cDevTypeRemoteLong,
    cDevTypeRemoteDualS,
    cDevTypeRemoteDualL,
}

public delegate void setvideoCompletedEventHandler(object sender, setvideoCompletedEventArgs e);

public delegate void setaudioCompletedEventHandler(object sender, setaudioCompletedEventArgs e);

[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="dsv3ksrv", Namespace="urn:dsv3k")]
public class dsv3ksrv : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    public event setvideoCompletedEventHandler setvideoCompleted;
    
    public event setaudioCompletedEventHandler setaudioCompleted;
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:dsv3k#create", RequestNamespace="urn:dsv3k", ResponseNamespace="urn:dsv3k")]
    public string create(string portName) {
        object[] results = this.Invoke("create", new object[] {
                    portName});
        return ((string)(results[0]));
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:dsv3k#getlistofconnecteddevices", RequestNamespace="urn:dsv3k", ResponseNamespace="urn:dsv3k")]
    public devAddress[] getlistofconnecteddevices(string session) {
        object[] results = this.Invoke("getlistofconnecteddevices", new object[] {
                    session});
        return ((devAddress[])(results[0]));
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:dsv3k#setvideo", RequestNamespace="urn:dsv3k", ResponseNamespace="urn:dsv3k")]
    public uint setvideo(string session, devAddress address, bool on) {
        object[] results = this.Invoke("setvideo", new object[] {
                    session,
                    address,
                    on});
        return ((uint)(results[0]));
    }
    
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:dsv3k#setaudio", RequestNamespace="urn:dsv3k", ResponseNamespace="urn:dsv3k")]
    public uint setaudio(string session, devAddress address, bool on) {
        object[] results = this.Invoke("setaudio", new object[] {
                    session,
                    address,
                    on});
        return ((uint)(results[0]));
    }
}
