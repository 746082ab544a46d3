/*
 * Keeps one table of UI texts and writes it into window resources. InitGlobal must run before
 * InitLangVal, which would otherwise hit a null langVal. InitLangVal then refills the table from a
 * ResourceDictionary. Each window calls SetLanguageDictionary after InitializeComponent, so every
 * key is looked up among that window's resources and its text is set on the control found there.
 */
using System.Collections;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

namespace VALVABEX.AlraBex
{
    public static class Global
    {
        public static Dictionary<string, string> langVal;
        public static string ProgramDataPath;

        public static void InitGlobal()
        {
            langVal = new Dictionary<string, string>();
        }


        public static void InitLangVal(ResourceDictionary res)
        {
            

            langVal.Clear();

            foreach (DictionaryEntry val in res)
            {
                // Keys and values must both be strings, or the cast throws InvalidCastException.
                langVal.Add((string)val.Key, (string)val.Value);


            }


        }

        public static void SetLanguageDictionary(Window _this)
        {

            foreach (KeyValuePair<string, string> oR in langVal)
            {
                string sKey = oR.Key;

                // FindResource throws when a key is found nowhere in the window's resource lookup,
                // so every langVal key needs a matching resource. An object of none of the listed
                // types is left unchanged.
                if (_this.FindResource(sKey) is Button) ((Button)(_this.FindResource(sKey))).Content = oR.Value;
                if (_this.FindResource(sKey) is TextBlock) ((TextBlock)(_this.FindResource(sKey))).Text = oR.Value;
                if (_this.FindResource(sKey) is Label) ((Label)(_this.FindResource(sKey))).Content = oR.Value;
                if (_this.FindResource(sKey) is CheckBox) ((CheckBox)(_this.FindResource(sKey))).Content = oR.Value;
                if (_this.FindResource(sKey) is ComboBox) ((ComboBox)(_this.FindResource(sKey))).Text = oR.Value;
                if (_this.FindResource(sKey) is TextBox) ((TextBox)(_this.FindResource(sKey))).Text = oR.Value;
                if (_this.FindResource(sKey) is Window) ((Window)(_this.FindResource(sKey))).Title = oR.Value;
                if (_this.FindResource(sKey) is DataGridTextColumn) ((DataGridTextColumn)(_this.FindResource(sKey))).Header = oR.Value;
            }// foreach


        }
    }
}
