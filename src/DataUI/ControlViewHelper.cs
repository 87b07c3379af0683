/*
 * Builds a GridView for a ListView from a list of column descriptors. Hidden columns are skipped
 * and the rest are sorted by UiColumnIndex, with each one bound by UiDataBindingName and an
 * optional converter. A converter whose type name ends in "_ImgConverter" renders through an Image
 * cell template; every other column uses DisplayMemberBinding with an optional string format. The
 * shorter overload passes no style selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelvoDor.NetworkAssistant.DataUI
{
    public static class ControlViewHelper
    {
        public static void SetListviewView(ListView ui_Item, List<ControlViewColumnInformationAttribute> ControlViewColumnInformationAttributeList, StyleSelector styleSelector)
        {
            if (ui_Item == null)
            {
                throw new NullReferenceException("设置视图样式时. 目标控件引用为空. ");
            }

            GridView gv = new GridView();
            gv.Columns.Clear();

            // A null descriptor list throws here once enumerated. OrderBy is stable, so columns
            // with equal UiColumnIndex keep their list order.
            var temp = from n in ControlViewColumnInformationAttributeList
                       where n.UiHide == false
                       orderby n.UiColumnIndex
                       select n;

            foreach (var item in temp)
            {
                GridViewColumn columnItem = new GridViewColumn();

                GridViewColumnHeader header = new GridViewColumnHeader();
                header.Content = item.UiColumnName;
                header.ToolTip = item.UiDataBindingName;
                columnItem.Header = header;

                columnItem.Width = item.UiColumnWidth;

                // Only the converter type's name decides the image path, for example a type named
                // Status_ImgConverter gets an Image cell.
                if (item.UiValueConverterType != null && item.UiValueConverterType.Name.EndsWith("_ImgConverter"))
                {
                    DataTemplate dataTemplate = new DataTemplate();
                    Binding imgBinding = new Binding(item.UiDataBindingName);

                    if (item.UiValueConverterType != null)
                    {
                        try
                        {
                            // The converter type needs a public parameterless constructor. A
                            // failure there or a failed cast is rethrown with the column and
                            // binding name.
                            imgBinding.Converter = (IValueConverter)Activator.CreateInstance(item.UiValueConverterType);
                        }
                        catch
                        {
                            throw new Exception("列 : " + item.UiColumnName + " ( 绑定名 : " + item.UiDataBindingName + " ) 的值转换器未实现接口 : System.Windows.Data.IValueConverter.");
                        }
                    }

                    FrameworkElementFactory elementFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));

                    elementFactory.SetBinding(System.Windows.Controls.Image.SourceProperty, imgBinding);
                    dataTemplate.VisualTree = elementFactory;
                    // Sealing makes the template immutable before it is shared by every cell in
                    // the column.
                    dataTemplate.Seal();

                    columnItem.CellTemplate = dataTemplate;
                }
                else
                {
                    Binding valueBinding = new Binding(item.UiDataBindingName);
                    if (item.UiValueConverterType != null)
                    {
                        try
                        {
                            valueBinding.Converter = (IValueConverter)Activator.CreateInstance(item.UiValueConverterType);
                        }
                        catch
                        {
                            throw new Exception("列 : " + item.UiColumnName + " ( 绑定名 : " + item.UiDataBindingName + " ) 的值转换器未实现接口 : System.Windows.Data.IValueConverter.");
                        }
                    }
                    columnItem.DisplayMemberBinding = valueBinding;

                    // A null format passes this check and is assigned, which leaves StringFormat
                    // unset.
                    if (item.UiHeaderStringFormat != string.Empty)
                    {
                        columnItem.DisplayMemberBinding.StringFormat = item.UiHeaderStringFormat;
                    }
                }

                gv.Columns.Add(columnItem);
            }

            ui_Item.View = gv;
            // Single selection is forced on every call, whatever mode the control had before.
            ui_Item.SelectionMode = SelectionMode.Single;

            // When null is passed, any existing ItemContainerStyleSelector is left in place.
            if (styleSelector != null)
            {
                ui_Item.ItemContainerStyleSelector = styleSelector;
            }
        }

        public static void SetListviewView(ListView ui_Item, List<ControlViewColumnInformationAttribute> ControlViewColumnInformationAttributes)
        {
            SetListviewView(ui_Item, ControlViewColumnInformationAttributes, null);
        }

    }
}
