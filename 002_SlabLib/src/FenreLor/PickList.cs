/*
 * Holds an ordered list of picks, refusing those without an entity and those equal under
 * Pick.Equals, and calls an optional handler after each add. The contour helpers list the distinct
 * contours in pick order, add a pick at a drawn contour's first entity if none exists, and remove
 * every pick that contour owns.
 */
using System;
using System.Collections.Generic;


using GarviZo.Unit;
using PririRen;

namespace FenreLor
{
    public partial class PickList
    {
        private List<Pick> _picks = new List<Pick>();
        private HandlePick _pickDelegate;

        public List<Pick> Picks
        {
            get { return _picks; }
        }

        public int Count
        {
            get { return _picks.Count; }
        }

        /// <summary>
        /// A PickHandler is used to inform the owner of this PickList when a pick occurs, details
        /// are specified by the delegate.
        /// </summary>
        public HandlePick PickHandler
        {
            get { return _pickDelegate; }
            set { _pickDelegate = value; }
        }

        public bool AddPick(Pick pick)
        {
            // is it valid?
            if (pick.entity == null)
                return false;
            // if it is a duplicate, don't add it
            foreach (Pick p in _picks)
                if (p.Equals(pick))
                    return false;
            // add the pick and call back the owner to tell it about the pick
            _picks.Add(pick);
            if (_pickDelegate != null)
                _pickDelegate(pick);
            return true;
        }

        public bool AddPick(IBasicGeometry entity, TParameter entityT, Contour parent, BasicInfiniteLine pickLine, int view)
        {
            return AddPick(new Pick(entity, entityT, parent, pickLine, view));
        }

        public Pick LastPick
        {
            // Both get and set need at least one pick; on an empty list they throw
            // ArgumentOutOfRangeException.
            get { return _picks[_picks.Count - 1]; }
            set
            {
                // Replaces the last entry without AddPick's validity, duplicate or handler steps.
                _picks.RemoveAt(_picks.Count - 1); _picks.Add(value);
            }
        }

        public void RejectLastPick()
        {
            // The count is unchanged; the slot now holds BadPick, whose entity is null.
            _picks[_picks.Count - 1] = Pick.BadPick;
        }

        public bool IsContourSelected(Contour item)
        {
            if (_picks.Count <= 0)
                return false;
            int count = 0;
            _picks.ForEach(pick => { if (pick.contour == item) count++; });
            // True only when every pick belongs to the given contour; an empty list gives false.
            return (count == _picks.Count);
        }

        public int GetContourCount()
        {
            return GetContours().Count;
        }

        public List<Contour> GetContours()
        {
            List<Contour> returner = new List<Contour>();
            foreach (Pick p in _picks)
                if (p.contour != null && returner.Contains(p.contour) == false)
                    returner.Add(p.contour);
            return returner;
        }

        public void AddContour(Contour item)
        {
            bool found = false;
            foreach (Pick p in _picks)
            {
                if (p.contour == item)
                {
                    found = true;
                    break;
                }
            }
            if (found == false && item.Draw == true)
            {
                // The new pick sits at the start of the contour's first entity with the unit line
                // and no view, and it still goes through AddPick's checks and handler.
                AddPick(new Pick(item.Entities[0], TParameter.Start, item, BasicInfiniteLine.Unity, -1));
            }
        }

        public void RemoveContour(Contour item)
        {
            int found = -1;
            for (int i = 0; i < Picks.Count; i++)
                if (Picks[i].contour == item)
                {
                    found = i;
                    break;
                }
            if (found >= 0)
            {
                Picks.RemoveAll(p => p.contour == item);
            }
        }
    }
}
