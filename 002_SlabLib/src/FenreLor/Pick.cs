/*
 * Describes one selection hit: either a geometry entity with its parameter, owning contour, pick
 * ray and view, or an arbitrary object with a ray and view. The geometry accessors return
 * StandInNullObject.GetNull for their type when the entity is null or does not exist. Equality
 * compares only the entity reference and parameter. A pick can be written to and read from a
 * binary stream, which carries the flag, parameter, view and ray but not the entity or contour.
 */
using System.Collections.Generic;

using PelleVio;
using GarviZo;
using GarviZo.Unit;
using PririRen;

namespace FenreLor
{
    public struct Pick : ITestCaptureSupport
    {
        /// <summary>
        /// Has no entity, a NaN parameter and view −1, so Valid is false and GetInfo leaves out the
        /// entity, entityT and view keys.
        /// </summary>
        public readonly static Pick BadPick = new Pick(null, TParameter.NaN, null, default(BasicInfiniteLine), -1);


        public bool worldCoordinate;
        public object unknownObject;
        public IBasicGeometry entity;
        public Contour contour;
        public BasicInfiniteLine pickLine;
        public TParameter entityT;
        public int view;


        public Pick(IBasicGeometry ent, TParameter entT, Contour owner, BasicInfiniteLine pick, int viewID)
        {
            entity = ent;
            entityT = entT;
            contour = owner;
            pickLine = pick;
            view = viewID;
            unknownObject = null;
            worldCoordinate = true;
        }

        public Pick(object obj, BasicInfiniteLine pick, int viewID)
        {
            unknownObject = obj;
            entity = null;
            entityT = TParameter.NaN;
            contour = null;
            pickLine = pick;
            view = viewID;
            worldCoordinate = true;
        }

        public GarviZo.BasicPoint GetClosestTransformedEndpoint()
        {
            if (entity == null || !entity.Exists())
                return (BasicPoint)StandInNullObject.GetNull(typeof(BasicPoint));
            // Only a point entity yields itself; any other existing entity yields a default point.
            if (entity is BasicPoint)
                return (BasicPoint)entity;
            return new BasicPoint();
        }

        public GarviZo.BasicVector MakeTransformedTangentVectorFromClosestEndpoint()
        {
            // this should always be a valid vector, not null
            if (entity == null || !entity.Exists())
                return (BasicVector)StandInNullObject.GetNull(typeof(BasicVector));
            // The tangent is taken at the stored parameter, converted through AsLinear.
            return entity.MakeTangent(entityT.AsLinear);
        }

        public IBasicGeometry MakeTransformedEntity()
        {
            if (entity == null || !entity.Exists())
                return (IBasicGeometry)StandInNullObject.GetNull(typeof(IBasicGeometry));
            if (entity is BasicPoint)
            {
                return (BasicPoint)entity;
            }
            return entity;
        }

        public bool Valid
        {
            get { return !(entity == null); }
        }

        #region ITestCaptureSupport Members

        public bool PickLineValid
        {
            get { return pickLine.Exists(); }
        }

        public void GetInfo(ref Dictionary<string, object> info)
        {
            if (pickLine.Exists())
                info.Add("pickLine", pickLine);
            if (worldCoordinate)
                info.Add("worldCoordinate", worldCoordinate ? "true" : "false");
            if (unknownObject != null)
                info.Add("unknownObject", unknownObject);
            if (entity != null)
                info.Add("entity", entity);
            if (contour != null)
                info.Add("contour", contour);
            if (!entityT.IsNaN)
                info.Add("entityT", entityT);
            if (view != -1)
                info.Add("view", view);
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (!(obj is Pick))
                return false;
            var p = (Pick)obj;
            // Entities are compared by reference, and contour, ray and view are ignored; PickList
            // relies on this to reject duplicates.
            return ((entity == p.entity) && (this.entityT == p.entityT));
        }

        public override int GetHashCode()
        {
            // The hash mirrors Equals, so a null entity or a NaN parameter contributes nothing.
            int hashCode = 0;
            if (entity != null)
                hashCode += entity.GetHashCode();
            if (entityT.IsNaN != true)
                hashCode += entityT.GetHashCode();
            return hashCode;
        }

        public void BinarySerializeIn(System.IO.BinaryReader reader)
        {
            // The entity and contour are references and are not captured.
            string version = TestCaptureHelpers.ReadVersion(reader);
            // The read order must match BinarySerializeOut exactly: version, flag, parameter as a
            // double, view, ray-present flag, then eight doubles.
            worldCoordinate = reader.ReadBoolean();
            entityT = reader.ReadDouble();
            view = reader.ReadInt32();
            // Cleared first so that a stream without a ray leaves no line.
            pickLine = null;
            if (reader.ReadBoolean())
            {
                pickLine = new BasicInfiniteLine(new BasicPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()),
                    new BasicVector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
                // The last two of the eight doubles restore the line's x and y, which are written
                // after the source and direction.
                pickLine.x = reader.ReadDouble();
                pickLine.y = reader.ReadDouble();
            }
        }

        public void BinarySerializeOut(System.IO.BinaryWriter writer)
        {
            TestCaptureHelpers.WriteVersion(writer, GetType().Name);
            writer.Write(worldCoordinate);
            writer.Write((double)entityT);
            writer.Write(view);
            // This flag tells the reader whether the eight doubles follow.
            writer.Write(pickLine.Exists());
            if (pickLine.Exists())
            {
                foreach (double value in new[] { pickLine.source.x, pickLine.source.y, pickLine.source.z, pickLine.ab.x, pickLine.ab.y, pickLine.ab.z, pickLine.x, pickLine.y })
                    writer.Write(value);
            }
        }

        public string BinarySerializeOut()
        {
            return TestCaptureHelpers.CaptureCRC(this);
        }

        public static Pick BinarySerializeFrom(string sourceFilename)
        {
            // Starts from a default Pick, so entity and contour stay null after loading and Valid
            // is false.
            Pick ret = new Pick();
            using (System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.OpenRead(sourceFilename)))
                ret.BinarySerializeIn(reader);
            return ret;
        }
    }
}
