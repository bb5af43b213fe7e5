/*
 * Supplies property-grid support for single-choice properties. A converter shows an
 * EnumeratedValue by its Description, and drop-down list editors let the user pick one entry.
 * ListboxEditor owns one ListBox and closes the drop-down when an item is clicked. On each
 * EditValue call its subclasses refill that list, store the editor service, then block in
 * DropDownControl until the click closes it. SingleChoiceEditor maps the picked text back to an
 * EnumeratedValue from EnumeratedValuesAttribute, while SingleChoiceDynamicEditor gets strings
 * from DynamicEnumeratedValuesAttribute based on the edited object's owner and returns the picked
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using DRAVEVIO.PCM.Data;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
   /// <summary>
   /// Only the display direction is customised; conversion from string is left to the base
   /// TypeConverter.
   /// </summary>
   public class SingleChoiceConverter : TypeConverter
    {

       public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
       {

           if (destinationType == typeof(string))
           {
               return true;
           }

           return base.CanConvertTo(context, destinationType);
       }

       public override object ConvertTo(ITypeDescriptorContext context, 
          System.Globalization.CultureInfo culture, object value, Type destinationType)
       {

           if (destinationType == typeof(string))
           {
               // Inputs that are not an EnumeratedValue, including null, skip this branch and get
               // the base TypeConverter string conversion.
               EnumeratedValue ev = value as EnumeratedValue;
               if (ev !=null)
               {
                   return ev.Description;
               }
           }

           return base.ConvertTo(context, culture, value, destinationType);
       }
    }

    public abstract class ListboxEditor : UITypeEditor
   {
      /// <summary>
      /// One ListBox per editor instance, reused and cleared on every EditValue call so items from
      /// the previous edit don't linger.
      /// </summary>
      protected ListBox listBox;
      /// <summary>
      /// Assigned by subclasses in EditValue before the drop-down opens; the Click handler relies
      /// on it being set by then.
      /// </summary>
      protected IWindowsFormsEditorService editorService;

       public ListboxEditor()
      {
         // Create a list box and register for
         // its Click event.
         listBox = new ListBox();
         listBox.Click += new EventHandler(listBox_ItemSelected);
      }
      public override UITypeEditorEditStyle GetEditStyle(
         ITypeDescriptorContext context)
      {
         // DropDown makes the property grid show an arrow button and call EditValue when it is
         // pressed.
         return UITypeEditorEditStyle.DropDown;
      }
      private void listBox_ItemSelected(object sender, EventArgs e)
      {
         // Close the control when an item is selected.
         editorService.CloseDropDown();
      }
   }    
 
   public class SingleChoiceEditor : ListboxEditor
   {
       public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
       {
           // Remove any previously added items.
           listBox.Items.Clear();
           // Store the edit service.
           editorService =
                  (IWindowsFormsEditorService)provider.GetService(
                   typeof(IWindowsFormsEditorService));

           // Get the enumerated values from the attribute.
           AttributeCollection attributes =
                    context.PropertyDescriptor.Attributes;
           // Get the attribute instance.
           EnumeratedValuesAttribute choicesattr =
                       (EnumeratedValuesAttribute)attributes[
                           typeof(EnumeratedValuesAttribute)];
           if (choicesattr != null)
           {
               // Add the items to the list box.
               foreach (EnumeratedValue choice in
                                   choicesattr.Values)
               {
                   // Add the values to the list box.
                   listBox.Items.Add(choice.Description);
               }
           }
           // Show the drop-down list.
           editorService.DropDownControl(listBox);
           // Clearing the items also clears the selection, so a selection here can only come from
           // this drop-down session.
           if (listBox.SelectedItem != null)
           {

               string descr = listBox.SelectedItem.ToString();
               foreach (EnumeratedValue choice in
                                   choicesattr.Values)
               {                
                   // Matching by text means duplicate descriptions resolve to the first such
                   // entry; e.g. with values described "On" and "Off", clicking "Off" returns the
                   // EnumeratedValue whose Description is "Off".
                   if (choice.Description == descr)
                   {
                       return choice;
                   }

               }
           }
           // UITypeEditor.EditValue returns value, so a drop-down closed without a pick leaves the
           // property unchanged.
           return base.EditValue(context, provider, value);
       }

   }

   public class SingleChoiceDynamicEditor : ListboxEditor
   {
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
         // Remove any previously added items.
         listBox.Items.Clear();
         // The leading empty entry lets the user pick a blank value, which comes back as the empty
         // string.
         listBox.Items.Add("");
         // Store the edit service.
         editorService =
                (IWindowsFormsEditorService)provider.GetService(
                 typeof(IWindowsFormsEditorService));
         // Get the enumerated values from the attribute.
         AttributeCollection attributes =
                  context.PropertyDescriptor.Attributes;
         // Get the attribute instance.
         DynamicEnumeratedValuesAttribute choicesattr =
                     (DynamicEnumeratedValuesAttribute)attributes[
                         typeof(DynamicEnumeratedValuesAttribute)];
         if (choicesattr != null)
         {
             // The edited instance must be a PropertyBag; its Owner is the data structure object
             // the attribute computes the choices from.
             PropertyBag pb = (PropertyBag)context.Instance;
             // Add the items to the list box. 
             IDataStructureObject dso = pb.Owner;
             listBox.Items.AddRange(choicesattr.GetValues(dso));
         }
         // Show the drop-down list.
         editorService.DropDownControl(listBox);
         if (listBox.SelectedItem != null)
         {
             // Returns the plain string, not an EnumeratedValue as SingleChoiceEditor does.
             return listBox.SelectedItem.ToString();
         }
         return base.EditValue(context, provider, value);
      }
   }

   /// <summary>
   /// Shape of a choice source: given a data structure object, return the strings to list.
   /// </summary>
   public delegate string[] GetDynamicEnumListContentsDelegate(IDataStructureObject dso);

}
