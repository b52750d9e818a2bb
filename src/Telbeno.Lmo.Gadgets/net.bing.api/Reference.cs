namespace Telbeno.Lmo.Gadgets.net.bing.api {
    /// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/LiveSearch/2008/03/Search")]
	public partial class SearchRequest {
		
		private string versionField = "2.2";
		
		private string marketField;
		
		private string uILanguageField;
		
		private string queryField;
		
		private string appIdField;
		
		private AdultOption adultField;
		
		private bool adultFieldSpecified;
		
		private double latitudeField;
		
		private bool latitudeFieldSpecified;
		
		private double longitudeField;
		
		private bool longitudeFieldSpecified;
		
		private double radiusField;
		
		private bool radiusFieldSpecified;
		
		private SearchOption[] optionsField;
		
		private SourceType[] sourcesField;
		
		private WebRequest webField;
		
		private ImageRequest imageField;
		
		private PhonebookRequest phonebookField;
		
		private VideoRequest videoField;
		
		private NewsRequest newsField;
		
		private MobileWebRequest mobileWebField;
		
		private TranslationRequest translationField;
		
		/// <remarks/>
		[System.ComponentModel.DefaultValueAttribute("2.2")]
		public string Version {
			get {
				return this.versionField;
			}
			set {
				this.versionField = value;
			}
		}
		
		/// <remarks/>
		public string Market {
			get {
				return this.marketField;
			}
			set {
				this.marketField = value;
			}
		}
		
		/// <remarks/>
		public string UILanguage {
			get {
				return this.uILanguageField;
			}
			set {
				this.uILanguageField = value;
			}
		}
		
		/// <remarks/>
		public string Query {
			get {
				return this.queryField;
			}
			set {
				this.queryField = value;
			}
		}
		
		/// <remarks/>
		public string AppId {
			get {
				return this.appIdField;
			}
			set {
				this.appIdField = value;
			}
		}
		
		/// <remarks/>
		public AdultOption Adult {
			get {
				return this.adultField;
			}
			set {
				this.adultField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool AdultSpecified {
			get {
				return this.adultFieldSpecified;
			}
			set {
				this.adultFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		public double Latitude {
			get {
				return this.latitudeField;
			}
			set {
				this.latitudeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool LatitudeSpecified {
			get {
				return this.latitudeFieldSpecified;
			}
			set {
				this.latitudeFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		public double Longitude {
			get {
				return this.longitudeField;
			}
			set {
				this.longitudeField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool LongitudeSpecified {
			get {
				return this.longitudeFieldSpecified;
			}
			set {
				this.longitudeFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		public double Radius {
			get {
				return this.radiusField;
			}
			set {
				this.radiusField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool RadiusSpecified {
			get {
				return this.radiusFieldSpecified;
			}
			set {
				this.radiusFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		public SearchOption[] Options {
			get {
				return this.optionsField;
			}
			set {
				this.optionsField = value;
			}
		}
		
		/// <remarks/>
		public SourceType[] Sources {
			get {
				return this.sourcesField;
			}
			set {
				this.sourcesField = value;
			}
		}
		
		/// <remarks/>
		public WebRequest Web {
			get {
				return this.webField;
			}
			set {
				this.webField = value;
			}
		}
		
		/// <remarks/>
		public ImageRequest Image {
			get {
				return this.imageField;
			}
			set {
				this.imageField = value;
			}
		}
		
		/// <remarks/>
		public PhonebookRequest Phonebook {
			get {
				return this.phonebookField;
			}
			set {
				this.phonebookField = value;
			}
		}
		
		/// <remarks/>
		public VideoRequest Video {
			get {
				return this.videoField;
			}
			set {
				this.videoField = value;
			}
		}
		
		/// <remarks/>
		public NewsRequest News {
			get {
				return this.newsField;
			}
			set {
				this.newsField = value;
			}
		}
		
		/// <remarks/>
		public MobileWebRequest MobileWeb {
			get {
				return this.mobileWebField;
			}
			set {
				this.mobileWebField = value;
			}
		}
		
		/// <remarks/>
		public TranslationRequest Translation {
			get {
				return this.translationField;
			}
			set {
				this.translationField = value;
			}
		}
	}
	
    /// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3761.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/LiveSearch/2008/03/Search")]
	public partial class WebRequest {
		
		private uint offsetField;
		
		private bool offsetFieldSpecified;
		
		private uint countField;
		
		private bool countFieldSpecified;
		
		private string fileTypeField;
		
		private WebSearchOption[] optionsField;
		
		private string[] searchTagsField;
		
		/// <remarks/>
		public uint Offset {
			get {
				return this.offsetField;
			}
			set {
				this.offsetField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool OffsetSpecified {
			get {
				return this.offsetFieldSpecified;
			}
			set {
				this.offsetFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		public uint Count {
			get {
				return this.countField;
			}
			set {
				this.countField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool CountSpecified {
			get {
				return this.countFieldSpecified;
			}
			set {
				this.countFieldSpecified = value;
			}
		}
		
		/// <remarks/>
		public string FileType {
			get {
				return this.fileTypeField;
			}
			set {
				this.fileTypeField = value;
			}
		}
		
		/// <remarks/>
		public WebSearchOption[] Options {
			get {
				return this.optionsField;
			}
			set {
				this.optionsField = value;
			}
		}
		
		/// <remarks/>
		[System.Xml.Serialization.XmlArrayItem(IsNullable=false)]
		public string[] SearchTags {
			get {
				return this.searchTagsField;
			}
			set {
				this.searchTagsField = value;
			}
		}
	}
}
