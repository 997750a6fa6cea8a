[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:dsv3k")]
public class devAddress {
    
    private cDevType devTypeField;
    
    private string pathToDevField;
    
    public devAddress() {
        this.devTypeField = cDevType.cDevTypeRemoteAny;
    }
    
    public cDevType devType {
        get {
            return this.devTypeField;
        }
        set {
            this.devTypeField = value;
        }
    }
    
    public string pathToDev {
        get {
            return this.pathToDevField;
        }
        set {
            this.pathToDevField = value;
        }
    }
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:dsv3k")]
public class tuneState {
    private byte btRedField;
    
    private byte btGreenField;
    
    private byte btBlueField;
    
    private byte btLuminanceField;
    
    private byte btEqualizationField;
    
    public byte btRed {
        get {
            return this.btRedField;
        }
        set {
            this.btRedField = value;
        }
    }
    
    public byte btGreen {
        get {
            return this.btGreenField;
        }
        set {
            this.btGreenField = value;
        }
    }
    
    public byte btBlue {
        get {
            return this.btBlueField;
        }
        set {
            this.btBlueField = value;
        }
    }
    
    public byte btLuminance {
        get {
            return this.btLuminanceField;
        }
        set {
            this.btLuminanceField = value;
        }
    }
    
    public byte btEqualization {
        get {
            return this.btEqualizationField;
        }
        set {
            this.btEqualizationField = value;
        }
    }
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
[System.Diagnostics.DebuggerStepThrough()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:dsv3k")]
public class switchState {
    
    private bool bVideoField;
    
    private bool bAudioField;
    
    private bool bSerialField;
    
    private bool bSerialBiDirField;
    
    public bool bVideo {
        get {
            return this.bVideoField;
        }
        set {
            this.bVideoField = value;
        }
    }
    
    public bool bAudio {
        get {
            return this.bAudioField;
        }
        set {
            this.bAudioField = value;
        }
    }
    
    public bool bSerial {
        get {
            return this.bSerialField;
        }
        set {
            this.bSerialField = value;
        }
    }
    
    public bool bSerialBiDir {
        get {
            return this.bSerialBiDirField;
        }
        set {
            this.bSerialBiDirField = value;
        }
    }
}
