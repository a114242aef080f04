/*
 * Holds one template's data as plain properties: display name, description, weight, tags, staff
 * size, library version, simple and advanced code, a menu icon and free-form int and string lists.
 * Every constructor runs basicinit first, so the tags, intdata and stringdata lists are never null
 * after construction. These three properties have only getters, so callers change the lists'
 * contents but cannot replace the lists themselves.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

namespace MsLily
{
    [Serializable]
    public class MsLilyTemplate
    {
        /// <summary>
        /// Starts as true, so a new template is disabled until a caller sets it to false.
        /// </summary>
        private bool msl_Disabled_ = true;

        private string name_ = "";
        private string description_ = "";
        private int weight_ = 0;
        private List<string> tags_;
        private int staffsize_ = 0;
        private float libver_ = 0.0f;
        private string simplecode_ = "";
        private string advcode_ = "";
        private Image menuicon_;
        private List<int> intdata_;
        private List<string> stringdata_;

        public bool msl_Disabled
        {
            get { return msl_Disabled_; }
            set { msl_Disabled_ = value; }
        }

        public string name //used as menu label
        {
            get { return name_; }
            set { name_ = value; }
        }

        public string description
        {
            get { return description_; }
            set { description_ = value; }
        }
        
        public int weight
        {
            get { return weight_; }
            set { weight_ = value; }
        }
        
        public List<string> tags
        {
            get { return tags_; }
        }
        
        public string simplecode
        {
            get { return simplecode_; }
            set { simplecode_ = value; }
        }
        
        public string advcode
        {
            get { return advcode_; }
            set { advcode_ = value; }
        }

        public int staffsize
        {
            get { return staffsize_; }
            set { staffsize_ = value; }
        }

        public float libver
        {
            get { return libver_; }
            set { libver_ = value; }
        }

        public Image menuicon
        {
            get { return menuicon_; }
            set { menuicon_ = value; }
        }

        public List<int> intdata
        {
            get{ return intdata_; }
        }

        public List<string> stringdata
        {
            get { return stringdata_; }
        }

        /// <summary>
        /// Shared setup that every constructor runs before setting any other field, creating the
        /// three empty lists and clearing the icon.
        /// </summary>
        private void basicinit()
        {
            intdata_ = new List<int>();
            stringdata_ = new List<string>();
            tags_ = new List<string>();
            menuicon = null;
        }

        public MsLilyTemplate()
        {
            basicinit();
        }

        public MsLilyTemplate( string namestring,  string descriptionstring)
        {
            basicinit();
            name = namestring;
            description = descriptionstring;
        }

        /// <summary>
        /// Builds the template from snippet text through SnippetToTemplate, and its bool result is
        /// not checked here.
        /// </summary>
        public MsLilyTemplate(string source)
        {
            basicinit();
            SnippetToTemplate(source);
        }

        public bool SnippetToTemplate(string src)
        {
            return true;
        }


    }
}
