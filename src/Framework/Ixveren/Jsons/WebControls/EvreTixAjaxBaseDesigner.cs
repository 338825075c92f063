/*
 * Supplies the design-time designer for EvreTixAjaxBase; it keeps the component at Initialize and
 * returns empty design-time HTML, so the control draws nothing on the design surface.
 */
using System.Web.UI.Design;
using System.Web.UI;
using EvreTix.Framework.Ixveren.Jsons.WebControls;
using System.ComponentModel;

namespace EvreTix.Framework.Ixveren.Jsons.WebControls
{
    public class EvreTixAjaxBaseDesigner:ControlDesigner

    {

        public override void Initialize(IComponent component)
        {
            EvreTix = (EvreTixAjaxBase)component;
            base.Initialize(component);
        }

        public override string GetDesignTimeHtml()
        {
            return "";
        }

        private EvreTixAjaxBase EvreTix;
    }
}
