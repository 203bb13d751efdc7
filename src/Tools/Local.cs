/*
 * Keeps one shared table of user-interface strings, keyed "FormName.ControlName", with a ".hint"
 * suffix for tooltip texts. The table is filled from a text file of key=value lines, from the
 * string entries of a resource set, and from the texts the forms already show. The first
 * getInstance overload that takes a file creates the single instance. Registering a form gathers
 * its texts into the table and hooks its Shown event so table values are written back into the
 * controls. mergeIn saves newly gathered keys into a language file, and changeLanguage loads
 * another file over the table and reapplies it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;

/**
 * Local class for managing i18n
 */
namespace ZK2000_Armflash.Tools
{
    /**
     * This class provids methods to initializes a i18n file used with
     * Windows Forms.
     */
    class Local : IDisposable
    {
        /** Collection to hold = - strings */
        private NameValueCollection table;
        /** Default language file for i18n */
        private string defLngFile;
        /// <summary>
        /// Set only by the overloads that take a file, and only while still null, so file,
        /// namespace and resource manager arguments passed on later calls are ignored.
        /// </summary>
        private static Local instance = null;
        /** Use our own i18n File */
        public static readonly string DEFLNGFILE = "default.lng";
        /** Flags i18n Eintrag als deaktiviert */
        private static string DISABLED = "~";
        private string nameSpace;

        /// <summary>
        /// Path of the language file in use; changeLanguage updates it only after the new file has
        /// been read successfully.
        /// </summary>
        public string DefLngFile
        {
            get { return defLngFile; }
        }

        /// <summary>
        /// May be null when the instance came from the two-argument getInstance; the probe call in
        /// LoadNewResourceStrings then throws, is caught, and no resource strings are added.
        /// </summary>
        private ResourceManager resMan;
		private bool Disposed;
		/// <summary>
		/// True once a key has been added by resource loading or by gathering control texts;
		/// loading a file does not set it, and mergeIn writes only while it is true and then clears
		/// it.
		/// </summary>
		private bool hasChanged=false;
		/// <summary>
		/// Names of forms already gathered, so a form with a given Name is scanned and hooked to
		/// Shown only once.
		/// </summary>
		private List<string> forms=new List<string>();
		/// <summary>
		/// Control names skipped by both control-tree walks; matching is by Name alone, so one
		/// entry applies in every form.
		/// </summary>
		private List<string> blackList=new List<string>();
        /**
         * Constructor for class Local
         *
         * Initialize this instance of Local with given string file 
         */
        private Local(string file, string nameSpace, ResourceManager rm)
        {
            resMan = rm;
            defLngFile = file;
            table = new NameValueCollection();
            this.nameSpace = nameSpace;

            // Load-i18n-file to register these keys
            loadTable(defLngFile);

            // Runs after the file is loaded and adds only keys that are still missing, so file
            // entries take precedence over resource strings.
            LoadNewResourceStrings();
        }

        /// <summary>
        /// Creates the instance without a resource manager on first use; otherwise it returns the
        /// existing one unchanged.
        /// </summary>
        public static Local getInstance(string file, string nameSpace)
        {
            if (instance == null)
            {
                instance = new Local(file, nameSpace, null);
            }
            return instance;
        }

        public static Local getInstance(string file, string nameSpace, ResourceManager rm)
        {
            if (instance == null)
            {
                instance = new Local(file, nameSpace, rm);
            }
            return instance;
        }

        public static Local getInstance(string file, Form form, ResourceManager rm)
        {
            // A null form returns before anything else, so no instance is created in that case.
            if (form == null)
            {
                return null;
            }

            string nameSpace = form.GetType().Namespace;
            /* initialisieren?*/
            if (instance == null)
            {
                instance = new Local(file, nameSpace,rm);
            }
            Console.WriteLine("Form " + form.Name);
            if (!instance.forms.Contains(form.Name))
            {
                instance.forms.Add(form.Name);
                // Gathering only adds keys that are missing, so texts already loaded from the file
                // are kept and the designer texts become the defaults for new keys.
                instance.getControls(form);
                // The handler reapplies the table to the form when it is shown, after the designer
                // code has set its own texts.
                form.Shown += new EventHandler(instance.onShow);
            }

            return instance;
        }
        
        
        /// <summary>
        /// Uses the default file name, which is resolved against the current directory.
        /// </summary>
        public static Local getInstance(Form form, ResourceManager rm)
        {
        	return Local.getInstance(DEFLNGFILE, form, rm);
        }
        
        /// <summary>
        /// Returns null until one of the file-taking overloads has created the instance.
        /// </summary>
        public static Local getInstance()
        {
        	return instance;
        }
        
        /// <summary>
        /// Never creates the instance; unlike the file overloads, it also applies the table to the
        /// form at once and repaints it.
        /// </summary>
        public static Local getInstance(Form form)
        {
            if (instance == null)
            {
                
                    return null;
            }
            if (!instance.forms.Contains(form.Name))
            {
                instance.forms.Add(form.Name);
                instance.getControls(form);
                form.Shown += new EventHandler(instance.onShow);
            }
            instance.setControlText(form);
            form.Invalidate();
            return instance;
        }

        /// <summary>
        /// The GetString probe throws when resMan is null or no resources can be found, and the
        /// method then leaves the table as it is.
        /// </summary>
        private void LoadNewResourceStrings()
        {
            try
            {
                resMan.GetString("dummy");
            }
            catch (Exception exc)
            {
                Console.WriteLine("strings.resx nicht da: {0}", exc.Message);
                return;
            }


            // With createIfNotExists and tryParents both true, the set for
            // Application.CurrentCulture is loaded if needed, falling back to its parent cultures.
            ResourceSet rs = resMan.GetResourceSet(Application.CurrentCulture,
              true, true);
            // Entries whose value is not a string, or whose key or value is null or empty, are
            // skipped.
            System.Collections.IDictionaryEnumerator id = rs.GetEnumerator();
            while (id.MoveNext())
            {
                if (id.Value.GetType().Equals(typeof(string)) == false)
                    continue;

                string key = (string)id.Key;
                string value = (string)id.Value;

                if (String.IsNullOrEmpty(key))
                    continue;
                if (String.IsNullOrEmpty(value))
                    continue;

                if (table.Get(key) == null)
                {
                    table[key] = value;
                    hasChanged = true;
                }
            }
        }

        /**
         * Change the language
         */
        public void changeLanguage(string lngFile, Form form)
        {
            // If the file cannot be opened, the table and the current file stay as they were. On
            // success, keys absent from the new file keep their previous values.
            if (loadTable(lngFile) == false)
                return;

            defLngFile = lngFile;
            setControlText(form);
            form.Invalidate();

        }

        public bool loadTable(string file)
        {
            return loadTable(file, table);
        }

        /// <summary>
        /// Each line is split at its first '='. For example, "Main.btnOk=Save=now" gives key
        /// "Main.btnOk" and value "Save=now", "key=" gives an empty value, and a line with no '='
        /// stores the key with a null value. A later line with the same key replaces the earlier
        /// one.
        /// </summary>
        private static bool loadTable(string file, NameValueCollection tab)
        {
            FileStream fp = null;
            try
            {
                // FileMode.Open fails when the file does not exist; the message is printed and
                // false is returned.
                fp = new FileStream(file, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }

            TextReader tr = new StreamReader(fp);
            string line;
            while ((line = tr.ReadLine()) != null)
            {
                // Split the line at =
                string[] strline = line.Split('=');
                if (strline == null)
                    continue;

                string key = strline[0];
                string value = null;
                if (strline.Count() > 1)
                    value = line.Substring(key.Length + 1, line.Length - key.Length - 1);

                if (value != null)
                {
                    // Restores line breaks that were encoded by shiftCRLF when the file was saved.
                    value = deshiftCRLF(value);
                }

                // Set replaces any existing value. A null value leaves the key present but reads
                // back as null, so gathering will still fill it in.
                tab.Set(key, value);
            }
            tr.Close();
            fp.Close();

            return true;
        }
        /// <summary>
        /// Replaces CR with character 29 and LF with character 26 so a multi-line value fits on one
        /// line of the file. For example, "A\r\nB" becomes A, 29, 26, B, and deshiftCRLF turns it
        /// back.
        /// </summary>
        private static string shiftCRLF(string value)
        {
            if (value == null)
                return null;

            StringBuilder sb = new StringBuilder();
            for (int ctr = 0; ctr < value.Length; ctr++)
            {
                if (value[ctr] == '\r')
                {
                    sb.Append((char)29);
                }
                else if (value[ctr] == '\n')
                {
                    sb.Append((char)26);
                }
                else
                {
                    sb.Append(value[ctr]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reverses shiftCRLF, turning characters 29 and 26 back into CR and LF.
        /// </summary>
        private static string deshiftCRLF(string value)
        {
            if (value == null)
                return null;

            StringBuilder sb = new StringBuilder();
            for (int ctr = 0; ctr < value.Length; ctr++)
            {
                if (value[ctr] == 29)
                {
                    sb.Append('\r');
                }
                else if (value[ctr] == 26)
                {
                    sb.Append('\n');
                }
                else
                {
                    sb.Append(value[ctr]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Merges the in-memory table into the current language file, writing only if new keys were
        /// gathered.
        /// </summary>
        public void makeDefLngFile()
        {
            mergeIn();
        }

        /// <summary>
        /// Overwrites the current language file with the whole table.
        /// </summary>
        public void saveTable()
        {
            saveTable(defLngFile, table);
        }

        private static void saveTable(string file, NameValueCollection tab)
        {
            List<string> strings = new List<string>();
            for (int i = 0; i < tab.Count; i++)
            {
                strings.Add(tab.GetKey(i));
            }
            // Keys are written in the order of the default string sort, so saving the same table
            // twice gives the same file.
            strings.Sort();

            // FileMode.Create replaces any existing file. A null value is written as "key=", so it
            // loads back as an empty string.
            FileStream fp = new FileStream(file, FileMode.Create, FileAccess.Write);

            TextWriter tr = new StreamWriter(fp);
            for (int i = 0; i < strings.Count; i++)
            {
                string str = shiftCRLF(tab[strings[i]]);
                string line = String.Format("{0}={1}", strings[i], str);
                tr.WriteLine(line);
            }
            tr.Close();
            fp.Close();
        }

        /// <summary>
        /// Finds the form's tooltip, if any, and gathers texts from the form and all its nested
        /// controls.
        /// </summary>
        public void getControls(Form f)
        {
            ToolTip hint = findHint(f);
            getControlInfo(f.Name, (Control)f, hint);
        }

        /// <summary>
        /// Searches public and non-public instance fields, as the designer declares the tooltip
        /// private, and matches the exact type ToolTip. The first non-null one is returned, or
        /// null if there is none.
        /// </summary>
        private ToolTip findHint(Form f)
        {
            Type t = f.GetType();
            System.Reflection.FieldInfo[] members = t.GetFields(System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            foreach (System.Reflection.FieldInfo fi in members)
            {
                object o = fi.GetValue(f);
                if (o == null)
                    continue;

                Type t2 = o.GetType();
                if (t2 == typeof(ToolTip))
                {
                    ToolTip hint = (ToolTip)o;
                    return hint;
                }
            }
            return null;
        }

        /**
         * Set the control texts in the Form f
         */
        public void setControlText(Form f)
        {
            // Writes table values into the form and all its nested controls, including tooltips
            // when the form has one.
            ToolTip hint = findHint(f);
            setControlText(f.Name, (Control)f, hint);
        }

        /// <summary>
        /// The blacklist check comes first, so a listed container's children are skipped as well.
        /// For a form "Main" with button "btnOk" showing "OK" and tooltip "Confirm", this adds
        /// "Main.btnOk=OK" and "Main.btnOk.hint=Confirm". The form itself adds "Main.Main" for its
        /// title.
        /// </summary>
        private void getControlInfo(string formName, Control c, ToolTip hint)
        {
            if (IsInBlacklist(c))
                return;

            // A MenuStrip holds its entries in Items rather than Controls, so they are walked
            // through the ToolStripItem overload.
            if (c.GetType() == typeof(MenuStrip))
            {
                ToolStrip ts = (ToolStrip)c;
                for (int i = 0; i < ts.Items.Count; i++)
                {
                    getControlInfo(formName, ts.Items[i], hint);
                }
            }
            for (int i = 0; i < c.Controls.Count; i++)
            {
                getControlInfo(formName, c.Controls[i], hint);
            }
            // ComboBox and NumericUpDown are matched by exact type and skipped, because their Text
            // is a value rather than a label; TextBox text is skipped further down.
            if (c.GetType() == typeof(ComboBox))
                return;
            if (c.GetType() == typeof(NumericUpDown))
                return;
            if (c.GetType() == typeof(ToolStripComboBox))
                return;
            if (c.GetType() != typeof(TextBox))
            {
                if (c.Text.Length > 0)
                {
                    string key = formName + "." + c.Name;
                    if (table.Get(key) == null)
                    {
                        table[key] = c.Text;
                        hasChanged = true;
                    }
                    // A tooltip is stored only for controls that also have non-empty text.
                    if (hint != null)
                    {
                        // Get hint for control
                        string hintText = hint.GetToolTip(c);
                        if (!String.IsNullOrEmpty(hintText))
                        {
                            key += ".hint";
                            if (table.Get(key) == null)
                            {
                                table[key] = hintText;
                                hasChanged = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors getControlInfo. A MenuStrip returns right after its items, and a control's own
        /// text is changed only when the table holds a non-empty value other than the "~" marker.
        /// </summary>
        private void setControlText(string formName,
            Control c, ToolTip hint)
        {
            if (IsInBlacklist(c))
                return;

            if (c.GetType() == typeof(ComboBox))
                return;
            if (c.GetType() == typeof(ToolStripComboBox))
                return;
            if (c.GetType() == typeof(NumericUpDown))
                return;
            if (c.GetType() == typeof(MenuStrip))
            {
                ToolStrip ts = (ToolStrip)c;
                for (int i = 0; i < ts.Items.Count; i++)
                {
                    setControlText(formName, ts.Items[i], hint);
                }
                return;
            }

            for (int i = 0; i < c.Controls.Count; i++)
            {
                setControlText(formName, c.Controls[i], hint);
            }
            if (c.GetType() != typeof(TextBox))
            {

                string key = formName + "." + c.Name;
                string str = table[key];
                if (String.IsNullOrEmpty(str))
                    return;
                // "key=~" keeps the designer text. Because this check returns early, the control's
                // tooltip is left unchanged as well.
                if (str.Equals(DISABLED))
                    return;

                c.Text = str;
                if (hint != null)
                {
                    key += ".hint";
                    // Get hint for control
                    string hintText = table[key];
                    // Label has a hint, set it.
                    if (!String.IsNullOrEmpty(hintText))
                    {
                        hint.SetToolTip(c, hintText);
                    }
                }
            }
        }

        /// <summary>
        /// Only ToolStripMenuItem entries pass the cast. Other items, such as separators, throw,
        /// are caught, and return without adding a key. Menu items are matched by Name only and get
        /// no hint key.
        /// </summary>
        private void getControlInfo(string formName, ToolStripItem c, ToolTip hint)
        {
            Console.WriteLine(c.Name + " == " + c.GetType().ToString());
            if (c.GetType() == typeof(ComboBox))
                return;
            if (c.GetType() == typeof(ToolStripComboBox))
                return;
            if (c.GetType() == typeof(NumericUpDown))
                return;
            try
            {
                ToolStripMenuItem m = (ToolStripMenuItem)c;
                for (int i =0; i<m.DropDownItems.Count; i++)
                {
                    getControlInfo(formName, m.DropDownItems[i], hint);
                }
            }
            catch (Exception exc) {
                Console.WriteLine("Exception GetControlInfo {0} {1}", formName, c.ToString());
                Console.WriteLine(exc.Message);
                return;
            }
            if (c.Text.Length > 0)
            {
                string key = formName + "." + c.Name;
                if (table.Get(key) == null)
                {
                    table[key] = c.Text;
                    hasChanged = true;
                }
            }
        }

        /// <summary>
        /// Uses the same cast as getControlInfo, so only menu items are changed. An item's text is
        /// replaced only if it currently has text and the table value is non-empty.
        /// </summary>
        private void setControlText(string formName,
            ToolStripItem c, ToolTip hint)
        {
            if (c.GetType() == typeof(ComboBox))
                return;
            if (c.GetType() == typeof(NumericUpDown))
                return;
            if (c.GetType() == typeof(ToolStripComboBox))
                return;
            try
            {
                ToolStripMenuItem m = (ToolStripMenuItem)c;
                for (int i = 0; i < m.DropDownItems.Count; i++)
                {
                    setControlText(formName, m.DropDownItems[i], hint);
                }

            }
            catch (Exception)
            {
                return;
            }
            if (c.Text.Length > 0)
            {
                string key = formName + "." + c.Name;
                string str = table[key];
                if (String.IsNullOrEmpty(str))
                    return;
                c.Text = str;
            }
        }

        /// <summary>
        /// Merges into the current language file.
        /// </summary>
        public void mergeIn()
        {
            mergeIn(defLngFile);
        }

        /// <summary>
        /// Loads the file into a separate table and adds only the in-memory keys it lacks, so the
        /// file's values win. For example, a file "A=x" merged with a table holding A=y and B=z is
        /// saved as A=x and B=z. If the file cannot be read, the whole table is written.
        /// </summary>
        public void mergeIn(string file2)
        {
            NameValueCollection table2 = new NameValueCollection();
            loadTable(file2, table2);
            foreach (string key in table.Keys)
            {
                if (table2.Get(key) == null)
                    table2[key] = table.Get(key);
            }

            if (hasChanged)
            {
                saveTable(file2, table2);
                hasChanged = false;
            }
        }

        /**
         * Get string associated with key
         */
        public string loadStr(string key)
        {
            // Returns an empty string for a null key, a missing key or a key loaded without '='.
            if (key == null)
                return "";
            string str = table.Get(key);
            if (str == null)
            {
                return "";
            }
            return str;
        }

        public string loadStr(string key, string defValue)
        {
            if (key == null)
                return defValue;
            string str = table.Get(key);
            if (str == null)
            {
                return defValue;
            }
            return str;
        }

        /// <summary>
        /// Returns an empty string until an instance exists.
        /// </summary>
        public static string loadString(string key)
        {
            Local local = getInstance();
            if (local == null)
                return "";
            return local.loadStr(key);
        }
        public static string loadString(string key, string defValue)
        {
            Local local = getInstance();
            if (local == null)
                return defValue;
            return local.loadStr(key, defValue);
        }

        /// <summary>
        /// Handles the Shown event of each registered form.
        /// </summary>
        private void onShow(object sender, EventArgs e)
        {
            setControlText((Form)sender);
        }

        ////////////////////erweitert
         public void initComboBox(ComboBox cb)
        {
            // Lists the full path of every .lng file in the current directory as it is at call
            // time.
            string currdir = Directory.GetCurrentDirectory();
            string[] files = Directory.GetFiles(currdir, "*.lng");

            cb.Items.Clear();
            foreach (var file in files)
            {
                cb.Items.Add(file);
            }
        }
        /// <summary>
        /// Lists bare file names, which changeLanguage opens relative to the current directory.
        /// Each call subscribes the selection handler again.
        /// </summary>
        public void initComboBox(ToolStripComboBox cb)
        {
            string currdir = Directory.GetCurrentDirectory();
            string[] files = Directory.GetFiles(currdir, "*.lng");

            cb.Items.Clear();
            foreach (var file in files)
            {
                cb.Items.Add(Path.GetFileName(file));
            }
            cb.SelectedIndexChanged += onChangeSelection;
        }

        /// <summary>
        /// The combo box's Text is used as the file to load. The form is found through the owning
        /// strip's top-level control or through FindForm, and only these exact types are handled.
        /// </summary>
        private void onChangeSelection(object o, EventArgs e)
        {
            Console.WriteLine("Wechsle sprache {0}",
                o.GetType());
            if (o.GetType().Equals(typeof(ToolStripComboBox)))
            {
                Form f = (Form)((ToolStripComboBox)o).GetCurrentParent().TopLevelControl;
                changeLanguage(((ToolStripComboBox)o).Text, f);
            }
            if (o.GetType().Equals(typeof(ComboBox)))
            {
                Form f = ((ComboBox)o).FindForm();
                changeLanguage(((ComboBox)o).Text, f);
            }

        }




        public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
        private void Dispose(bool disposing)
        {
            if (!this.Disposed)
            {

            }
            this.Disposed = true; //标记已经被释放，以便以后在进行释放的时候可以进行判断。
        }
        ~Local()
        {
            	// On finalization, the table is merged into the current language file, which
            	// writes only when new keys were gathered.
            	mergeIn();
            Dispose(false);
        }

        /// <summary>
        /// Only the text entry is removed; a ".hint" entry for the same control stays.
        /// </summary>
        public void removeKey(string form, string control)
        {
            table.Remove(form + "." + control);

        }

        ////////////////////erweitert


        public static void deleteDefLngFile()
        {
            // Deletes the default file in the current directory, and any exception is ignored.
            try
            {
                File.Delete(DEFLNGFILE);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Stores the control's Name; a name already listed is not added twice.
        /// </summary>
        public void AddToBlacklist(Control c)
        {
            if (!IsInBlacklist(c))
                blackList.Add(c.Name);
        }
        public void AddToBlacklist(string name)
        {
            if (!IsInBlacklist(name))
                blackList.Add(name);
        }
        private bool IsInBlacklist(string name)
        {
            return blackList.Contains(name);
        }
        private bool IsInBlacklist(Control c)
        {
            return blackList.Contains(c.Name);
        }

    }
}
