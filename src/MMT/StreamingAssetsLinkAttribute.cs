namespace MMT
{
	/// <summary>
	/// This Property Attribute is used to add a label to Video Clips pointing to the StreamingAssets folder
	/// </summary>
	public class StreamingAssetsLinkAttribute : UnityEngine.PropertyAttribute
	{
		/// <summary>
		/// Both values are set only here, because the property setters are private.
		/// </summary>
		public StreamingAssetsLinkAttribute(System.Type a_type, string a_label)
		{
			LinkType = a_type;
			Label = a_label;
		}
		public System.Type LinkType { get; private set; }
		public string Label { get; private set; }
	}
}
