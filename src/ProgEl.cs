/*
 * One editable parameter paired with a TreeNode: its key, selector and array index, a numeric or
 * string value, limits and how it should be edited. Every constructor funnels into priv_setup,
 * which creates a fresh TreeNode tagged with the caller's index, so each element owns its node.
 * Combo elements get parallel label and value arrays from setComboValues, and the setters then
 * change label, description, display kind or value in place.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using galneTra;

namespace galneTra
{
    class ProgEl
    {
        public TreeNode pNode;
        public String ParamKey;
        public byte SelNum;
        public byte ArrayIndex;
        public decimal value;
        public String valueString;

        public String labelDesc = "";
        public eShow whatToShow;
        public decimal MinVal;
        public decimal MaxVal = 255;

        public bool readOnly;
        private String additionalParam1 = "";

        public enum eShow
        {
            numericUpDown,
            combo,
            action,
            message,
            none
        }

        /// <summary>
        /// Shared body of all four constructors: it sets every field, resets additionalParam1 to
        /// empty, and widens the int limits to decimal.
        /// </summary>
        void priv_setup(decimal valueDecimalIN, String valueStringIN, String ParamKeyP, byte SelNumP, byte ArrayIndexP, String labelNode, String labelDescP, int MinValP, int MaxValP, eShow whatToShowIN, bool readOnlyP, int TagIndex)
        {
            additionalParam1 = "";
            value = valueDecimalIN;
            valueString = valueStringIN;
            ParamKey = ParamKeyP;
            SelNum = SelNumP;
            ArrayIndex = ArrayIndexP;

            pNode = new TreeNode(labelNode);
            // Tag holds TagIndex as a boxed int, so code reading it back must unbox to int.
            pNode.Tag = TagIndex;
            labelDesc = labelDescP;
            MinVal = (decimal)MinValP;
            MaxVal = (decimal)MaxValP;
            whatToShow = whatToShowIN;
            readOnly = readOnlyP;
        }


        public ProgEl(int valueP, String ParamKeyP, byte SelNumP, byte ArrayIndexP, String labelNode, String labelDescP, int MinValP, int MaxValP, eShow whatToShowIN, bool readOnlyP, int TagIndex)
        {
            priv_setup(valueP, "", ParamKeyP, SelNumP, ArrayIndexP, labelNode, labelDescP, MinValP, MaxValP, whatToShowIN, readOnlyP, TagIndex);
        }

        public ProgEl(decimal valueP, String ParamKeyP, byte SelNumP, byte ArrayIndexP, String labelNode, String labelDescP, int MinValP, int MaxValP, eShow whatToShowIN, bool readOnlyP, int TagIndex)
        {
            priv_setup(valueP, "", ParamKeyP, SelNumP, ArrayIndexP, labelNode, labelDescP, MinValP, MaxValP, whatToShowIN, readOnlyP, TagIndex);
        }

        /// <summary>
        /// new decimal(double) throws OverflowException for NaN, infinities or values beyond
        /// decimal's range.
        /// </summary>
        public ProgEl(double valueP, String ParamKeyP, byte SelNumP, byte ArrayIndexP, String labelNode, String labelDescP, int MinValP, int MaxValP, eShow whatToShowIN, bool readOnlyP, int TagIndex)
        {
            priv_setup(new decimal(valueP), "", ParamKeyP, SelNumP, ArrayIndexP, labelNode, labelDescP, MinValP, MaxValP, whatToShowIN, readOnlyP, TagIndex);
        }

        /// <summary>
        /// String form: value is zero and the text goes to valueString, while the numeric forms
        /// store an empty valueString.
        /// </summary>
        public ProgEl(String valueStringP, String ParamKeyP, byte SelNumP, byte ArrayIndexP, String labelNode, String labelDescP, int MinValP, int MaxValP, eShow whatToShowIN, bool readOnlyP, int TagIndex)
        {
            priv_setup(decimal.Zero, valueStringP, ParamKeyP, SelNumP, ArrayIndexP, labelNode, labelDescP, MinValP, MaxValP, whatToShowIN, readOnlyP, TagIndex);
        }

        public void setAdditionalParam1(String s)
        {
            additionalParam1 = s;
        }

        public String getAdditionalParam1()
        {
            return additionalParam1;
        }





        

        /// <summary>
        /// Parallel arrays: ComboLabels[i] is the text for ComboValues[i]; both stay null until a
        /// setComboValues overload runs.
        /// </summary>
        public String[] ComboLabels;
        public decimal[] ComboValues;

        /// <summary>
        /// Copies the first sizeC pairs into new arrays, so later changes to the caller's arrays
        /// don't reach this element; sizeC larger than either input throws
        /// IndexOutOfRangeException, and 0 leaves both arrays empty.
        /// </summary>
        public void setComboValues(String[] CLabels, decimal[] CValues, int sizeC)
        {
            ComboValues = new decimal[sizeC];
            ComboLabels = new String[sizeC];

            for (int i = 0; i < sizeC; i++)
            {
                ComboValues[i] = CValues[i];
                ComboLabels[i] = CLabels[i];
            }
        }

        /// <summary>
        /// Bytes widen to decimal, e.g. 200 becomes 200m, with the same copy rules as the decimal
        /// overload.
        /// </summary>
        public void setComboValues(String[] CLabels, byte[] CValues, int sizeC)
        {
            ComboValues = new decimal[sizeC];
            ComboLabels = new String[sizeC];

            for (int i = 0; i < sizeC; i++)
            {
                ComboValues[i] = CValues[i];
                ComboLabels[i] = CLabels[i];
            }
        }

        /// <summary>
        /// Sizes both arrays from items.Count and converts each Value with Convert.ToDecimal, which
        /// throws if a value can't be converted.
        /// </summary>
        public void setComboValues(List<ComboItem> items)
        {
            ComboValues = new decimal[items.Count];
            ComboLabels = new String[items.Count];

            for (int i = 0; i < items.Count; i++)
            {
                ComboValues[i] = Convert.ToDecimal(items[i].Value);
                ComboLabels[i] = items[i].Text;
            }
        }



        /// <summary>
        /// Only the node's display text changes; labelDesc is separate and set through
        /// setDescription.
        /// </summary>
        public void setLabelNode(String text)
        {
            if (pNode != null)
                pNode.Text = text;
        }


        public void setDescription(String text)
        {
            labelDesc = text;
        }



        public void setWhatToShow(eShow what)
        {
            whatToShow = what;
        }


        /// <summary>
        /// Sets the numeric value only; valueString keeps what it had.
        /// </summary>
        public void setValueP(int p)
        {
            value = (decimal)p;
        }
    }
}
