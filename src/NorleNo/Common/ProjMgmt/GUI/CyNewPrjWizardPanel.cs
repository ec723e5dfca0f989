/*
 * Abstract base for every page of the new-project wizard: it keeps the navigator that supplies
 * page indices, hides the help button, and makes each page state which page follows.
 */
using NorleNo.Common.ProjMgmt.Templates;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public abstract class CyNewPrjWizardPanel : CyWizardPage<CyNewPrjWizardData>
    {
        public abstract int GetNextPageIndex(CyNewPrjWizardData data);

        protected ICyNewPrjWizardPageNavigator Navigator { get; private set; }

        protected CyNewPrjWizardPanel(ICyNewPrjWizardPageNavigator navigator, string pageCaption, string pageDescription) : base(true, pageCaption, pageDescription) 
        {
            this.Navigator = navigator;

            HelpButtonVisible = false;
        }
       /// <summary>
       /// The default accepts any data; pages override this to block Next.
       /// </summary>
       public virtual CyErr Validate( CyNewPrjWizardData data )
        {
            return CyErr.Ok;
        }
    }
}
