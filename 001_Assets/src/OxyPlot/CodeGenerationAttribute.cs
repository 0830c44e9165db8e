using System;

namespace OxyPlot
{
    /// <summary>
    /// Indicates whether functions for <see cref="IPlotModel"/> serialization should be generated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CodeGenerationAttribute : Attribute
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenerationAttribute"/> class.
        /// </summary>
        /// <param name="generateCode">
        /// Indicates whether the code should be generated.
        /// </param>
        public CodeGenerationAttribute(bool generateCode)
        {
            // AttributeUsage limits this to properties, one per property by default. The public
            // setter lets the value set here change after construction.
            this.GenerateCode = generateCode;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets GenerateCode.
        /// </summary>
        public bool GenerateCode { get; set; }
        #endregion
    }
}
