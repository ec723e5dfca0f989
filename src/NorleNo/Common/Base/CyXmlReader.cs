using System.Xml;


namespace NorleNo.Common.Base
{
	public interface ICyXmlAttrMapper
	{
		bool	MapXmlAttribute( CyXmlParser p, XmlReader r );
	}
	
	public interface ICyXmlChildAddedHandler
	{
		bool	ChildAddedHandler( CyXmlParser p, object child, string childElement );
	}
	
	public interface ICyXmlChildContentHandler
	{
		bool	ChildContentHandler( CyXmlParser p, XmlReader r );
	}

	public interface ICyXmlChildAdopter
	{
		bool	AdoptChild( CyXmlParser p, ICyXmlReplicable child, string childEntity );
	}

	/// <summary>
	/// Parsed objects that can be cloned, for example to expand a template more than once.
	/// </summary>
	public interface ICyXmlReplicable
	{
		ICyXmlReplicable	Replicate();
		/// <summary>
		/// paramOffsetMap maps parameter names to offsets; count is the number of copies being
		/// produced.
		/// </summary>
		void				Parameterize(CyDictionary<string,int> paramOffsetMap, int count);
	}

	/// <summary>How to serialize an object into an arciver.</summary>
	/// <param name="obj">The object/data to be serialized.</param>
	/// <param name="ar">The <see cref="CyArchiver"/> the data will be serialized in to.</param>
	public delegate object OnSerDelegateV2(object obj, CyArchiver ar);

	/// <summary>How to de-serialize an object (data).</summary>
	/// <param name="obj">The object the data is de-serialized into.</param>
	/// <param name="inst">The description of data's type stored in the archive.</param>
	/// <param name="cd">The <see cref="CyClassDesc"/> of the data's class.</param>
	/// <returns>An object built (de-serialized) from the archive.</returns>
	public delegate object OnDeSerDelegateV2(object obj, CyInstanceDesc inst, CyClassDesc cd);

	/// <summary>When called, this delegate indicates that 'delayed' work (for some type) should be done to data.</summary>
	/// <param name="ar">This is the archiver where the data came from.</param>
	/// <param name="data">This is the data in question</param>
	public delegate void PostDeSerializeFixups(CyArchiver ar, object data);

	/// <summary>How to create an instance from the given <see cref="CyArchiver"/>.</summary>
	/// <param name="ar">The archiver with the data in it to be de-serialized.</param>
	/// <returns>Should return a totally blank version of the given instance.</returns>
	public delegate object InstanceCreator(CyArchiver ar);

}	// namespace NorleNo.Common.Base
