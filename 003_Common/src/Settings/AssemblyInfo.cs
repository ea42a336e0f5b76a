using System;
using System.Diagnostics;

namespace Common.Settings
{
    /// <summary>
    /// Information about an assembly.
    /// </summary>
    public class AssemblyInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfo"/> class.
        /// </summary>
        /// <param name="info">Information about the assembly.</param>
        public AssemblyInfo(FileVersionInfo info)
            : this(
                  info.Comments,
                  info.CompanyName,
                  info.LegalCopyright,
                  info.LegalTrademarks,
                  info.ProductName,
                  CreateVersion(info))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfo"/> class.
        /// </summary>
        /// <param name="comments">Comments.</param>
        /// <param name="companyName">Company name.</param>
        /// <param name="legalCopyright">Legal copyright text.</param>
        /// <param name="legalTrademarks">Legal trademarks information.</param>
        /// <param name="productName">Product name.</param>
        /// <param name="productVersion">Product version.</param>
        public AssemblyInfo(
            string comments,
            string companyName,
            string legalCopyright,
            string legalTrademarks,
            string productName,
            Version productVersion)
        {
            Comments = comments;
            CompanyName = companyName;
            LegalCopyright = legalCopyright;
            LegalTrademarks = legalTrademarks;
            ProductName = productName;
            ProductVersion = productVersion;
        }

        /// <summary>
        /// Gets comments.
        /// </summary>
        public string Comments { get; private set; }

        /// <summary>
        /// Gets company name.
        /// </summary>
        public string CompanyName { get; private set; }

        /// <summary>
        /// Gets legal copyright text.
        /// </summary>
        public string LegalCopyright { get; private set; }

        /// <summary>
        /// Gets legal trademarks text.
        /// </summary>
        public string LegalTrademarks { get; private set; }

        /// <summary>
        /// Gets product name.
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        /// Gets product version.
        /// </summary>
        public Version ProductVersion { get; private set; }

        private static Version CreateVersion(FileVersionInfo fileInfo)
        {
            return new Version(fileInfo.ProductMajorPart, fileInfo.ProductMinorPart, fileInfo.ProductBuildPart, fileInfo.ProductPrivatePart);
        }
    }
}
