using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Diagnostics.Contracts;
using ServiceContracts;
using SlabLib.Slabtributes;

namespace UpgradeDB50
{
    public class SlabsmithUpgrade50
    {
        public static bool Upgrade(ServiceContracts.SlabsmithDBDataContext.ConnectionParameters connection) {
            {
                // A null here means ReadParams rejected the file; nothing is opened.
                if (connection == null)
                {
                    /* if connection was null, this means that the params specified in the connection file were bad. */
            
                    return false;
                }
            }
            {
                ServiceContracts.SqlConnectionStringBuilder builder = new ServiceContracts.SqlConnectionStringBuilder();
                {
                    builder.DataSource = connection.dbServer;
                    builder.UserID = connection.dbUser;
                    builder.Password = connection.dbPassword;
                }
                // The opener is built from the connection parameters; the builder above is not
                // passed to it.
                var opener = new ServiceContracts.SQLConnectionOpener(connection);
                var sqlConnection = opener.db.GetTableAs<SqlConnection>();

                {
                    var sdm = new SlabLib.SlabtributeDefinitionSet(opener);
                    // Every saved view is loaded up front so the five named views below can be
                    // looked up by name.
                    var viewList = new List<SSAdmin.SlabBrowserView>(
                        from v in opener.SlabBrowserViews
                        select new SSAdmin.SlabBrowserView(opener, v.Name, sqlConnection, sdm)
                    );
                    {
                        foreach (string viewName in new string[] {
                            SlabBrowserViewConstants.job,
                            SlabBrowserViewConstants.match,
                            SlabBrowserViewConstants.sink,
                            SlabBrowserViewConstants.slab, 
                            SlabBrowserViewConstants.sofsextrusion
                         })
                        {
                            // First throws if one of the five standard views is missing, ending
                            // the upgrade and leaving any earlier view already saved.
                            var view = viewList.First(a => a.Name == viewName);

                            // Standard measurements and angle fields come first, in this order,
                            // ahead of whatever the view already showed.
                            var list = new List<SlabtributeDef>()
                            {
                                sdm.Width, sdm.Length, sdm.FpToFp, sdm.StdAngleH, sdm.StdAngleJ, sdm.StdAngleA, sdm.StdAngleB, sdm.StdAngleC, sdm.StdAngleD, 
                                sdm.StdAngleQ, sdm.StdAngleW, sdm.StdAngleV, sdm.StdAngleVLeft, sdm.StdAngleVRight, sdm.StdAngleWLeft, sdm.StdAngleWRight, sdm.StdAngleN, sdm.StdAngleS, sdm.station, sdm.joint
                            };
                            // Views that some sink polish definition applies to do not get the
                            // standard angle drawings.
                            if (!ServiceContracts.Content.Polish.SinkPolish.GetAllSinkPolishDefinitions().Any(a => a.Applies == viewName))
                            {
                                /* It's not a sink polish window. */
                                 list.AddRange(sdm.StandardAngleDrawings);
                            }
                            // Previously enabled fields follow the standard set, skipping
                            // duplicates. Example: a view showing Length and Weight ends with
                            // Length only once in the standard block and Weight after it.
                            list.AddRange(from v in view.EnabledSlabtributes where !list.Contains(v) select v);
                            view.EnabledSlabtributes = list.ToList();
                           
                            // Saved per view, so an exception in a later view leaves earlier ones
                            // saved.
                            view.Save();
                        }
                    }
                }
            }
            
        return true;
        }

        private static void UpgradeStep1()
        {
        }

        private static void UpgradeStep2()
        {
        }

        private static void UpgradeStep3()
        {
        }
    }
}
