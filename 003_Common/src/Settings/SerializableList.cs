namespace Common.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The serializable list.
    /// </summary>
    /// <typeparam name="T">
    /// Generic type of setting.
    /// </typeparam>
    /// <remarks>
    /// Only lists of serializable types can be properly serialized. For example this is not supported:
    /// XmlAttribute("ExpectedSignals")]
    /// public List&lt; IExpectedSignal  &gt; ExpectedSignals { get; set; }
    /// 
    /// It will result in an interface exception if System.Xml.Serialization.XmlTypeMapping isn't properly  
    /// configured for the interfaces used.
    /// </remarks>
    [Serializable]
    [XmlRoot("List")]
    public class SerializableList<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerializableList{T}"/> class.
        /// </summary>
        public SerializableList()
        {
            // The list is never null after construction, so code that serializes it can iterate it
            // without a null check.
            this.List = new List<T>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializableList{T}"/> class. 
        /// </summary>
        /// <param name="collection">
        /// A collection with inital values to add.
        /// </param>
        public SerializableList(IEnumerable<T> collection)
        {
            // The collection is copied, so later changes to the source do not affect this list. A
            // null collection throws ArgumentNullException.
            this.List = new List<T>(collection);
        }

        /// <summary>
        /// Gets or sets the list itself.
        /// </summary>
        [XmlArrayAttribute("Items")]
        public List<T> List { get; set; }
    }
}
