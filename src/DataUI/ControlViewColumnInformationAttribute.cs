/*
 * Declares an attribute for properties that holds column settings for showing a property in a data
 * view: header text, binding path, width, hidden and read-only flags, an order index, mask and
 * header format strings, a converter type and a to-string flag. It only stores these values, and
 * whatever reads it through reflection decides how they are used.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace MelvoDor.NetworkAssistant.DataUI
{
    /// <summary>
    /// AllowMultiple keeps its default of false, so a property can carry only one of these.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class ControlViewColumnInformationAttribute : System.Attribute
    {
        /// <summary>
        /// Unset strings default to empty rather than null, so readers can use them without a null
        /// check.
        /// </summary>
        private string m_UiColumnName = string.Empty;
        public string UiColumnName
        {
            get { return m_UiColumnName; }
            set { m_UiColumnName = value; }
        }

        private string m_UiDataBindingName = string.Empty;
        public string UiDataBindingName
        {
            get { return m_UiDataBindingName; }
            set { m_UiDataBindingName = value; }
        }

        /// <summary>
        /// Defaults to 100 when the attribute does not set UiColumnWidth.
        /// </summary>
        private double m_UiColumnWidth = 100;
        public double UiColumnWidth
        {
            get { return m_UiColumnWidth; }
            set { m_UiColumnWidth = value; }
        }
        private bool m_UiHide = false;
        public bool UiHide
        {
            get { return m_UiHide; }
            set { m_UiHide = value; }
        }
        private bool m_UiReadOnly = false;
        public bool UiReadOnly
        {
            get { return m_UiReadOnly; }
            set { m_UiReadOnly = value; }
        }

        /// <summary>
        /// Every column defaults to index 0, so properties that do not set it share the same index.
        /// </summary>
        private int m_UiColumnIndex = 0;
        public int UiColumnIndex
        {
            get { return m_UiColumnIndex; }
            set { m_UiColumnIndex = value; }
        }

        private string m_UiMaskString = string.Empty;
        public string UiMaskString
        {
            get { return m_UiMaskString; }
            set { m_UiMaskString = value; }
        }

        private string m_UiHeaderStringFormat = string.Empty;
        public string UiHeaderStringFormat
        {
            get { return m_UiHeaderStringFormat; }
            set { m_UiHeaderStringFormat = value; }
        }

        /// <summary>
        /// Null unless set, so no converter type is given by default.
        /// </summary>
        private Type m_UiValueConverterType;
        public Type UiValueConverterType
        {
            get { return m_UiValueConverterType; }
            set { m_UiValueConverterType = value; }
        }

        private bool m_IsToStringValue = false;
        public bool IsToStringValue
        {
            get { return m_IsToStringValue; }
            set { m_IsToStringValue = value; }
        }
    }
}
