using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace SDK
{
    /// <summary>
    /// The site of an editable tree object: it offers one verb, shown by the property grid as a
    /// hot command and by the tree's menu as a tooltip, that calls the object's Edit.
    /// </summary>
    public class HotCommandSite : ISite, IMenuCommandService
    {
        private readonly IComponent _component;

        public DesignerVerbCollection Verbs { get; private set; }

        public HotCommandSite(IComponent component, string text)
        {
            _component = component;
            Verbs = new DesignerVerbCollection { new DesignerVerb(text, OnEdit) };
        }

        private void OnEdit(object sender, EventArgs e)
        {
            var editable = _component as IEditableTreeObject;
            if (editable != null)
                editable.Edit(Form.ActiveForm);
        }

        public IComponent Component { get { return _component; } }

        public IContainer Container { get { return null; } }

        public bool DesignMode { get { return false; } }

        public string Name { get; set; }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IMenuCommandService) ? this : null;
        }

        public void AddCommand(MenuCommand command) { }

        public void AddVerb(DesignerVerb verb) { Verbs.Add(verb); }

        public MenuCommand FindCommand(CommandID commandID) { return null; }

        public bool GlobalInvoke(CommandID commandID) { return false; }

        public void RemoveCommand(MenuCommand command) { }

        public void RemoveVerb(DesignerVerb verb) { Verbs.Remove(verb); }

        public void ShowContextMenu(CommandID menuID, int x, int y) { }
    }
}
