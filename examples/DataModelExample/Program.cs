/*
 * Builds a data model with an ID generator, gets or creates one patient, and gives it a plan that
 * is still a stub and a dose loaded from one file source. The dose is linked to the plan both
 * ways, is registered with the patient and the model, and is mapped to its source path. The model
 * is printed, then the dose's only source is removed and the model is printed again. The DataModel
 * tests expect that removal to turn the dose back into a stub, drop it from the model's doses and
 * clear the lookup for its path.
 */
using System;
using System.Collections.Generic;
using DM;

namespace DataModelExample
{
    public static class Program
    {
        public static void Main()
        {
            IDataFactory factory = new DataFactory();
            // The model calls this generator for each new patient's ObjectID. Pre-increment means
            // the first patient gets 1; the tests start from 41 and get 42.
            long next_id = 0;
            IDataModel model = factory.CreateDataModel(() => ++next_id);

            bool created;
            IPatient patient = model.GetOrCreatePatient("P-001", "Doe^John", out created);
            Console.WriteLine($"Patient {patient.ID} {patient.Name}, ObjectID {patient.ObjectID}, created: {created}");
            // Trailing NUL characters are trimmed from the ID and the name, so this matches the
            // existing patient: the same object is returned and created is false.
            IPatient again = model.GetOrCreatePatient("P-001\0", "Doe^John", out created);
            Console.WriteLine($"Asked again: same patient: {ReferenceEquals(patient, again)}, created: {created}");

            // The plan the dose refers to is known only by reference: a STUB, not loaded yet.
            IPlan plan = factory.CreatePlan();
            plan.Patient = patient;
            model.AddPlan(plan);
            // Subscribed after AddPlan, so it reports only a later removal, such as the stub plan
            // leaving along with its dose.
            model.PlanRemoved += (_sender, _e) => Console.WriteLine("  the plan left the model (PlanRemoved)");

            IDose dose = factory.CreateDose();
            dose.Patient = patient;
            dose.ApplyPlans(new List<IPlan> { plan });
            // Source joins RootSource and RelativeSource, giving "/data/P-001/RD.dcm" here.
            IDataSourceInfo source = new DataSourceInfo { RootSource = "/data/P-001/", RelativeSource = "RD.dcm", SourceType = "File" };
            dose.DataSourceInfoInterface.AddSource(source);
            dose.RegisterSourceNotification();
            // Marked COMPLETE so that the second print can show the change when the source goes;
            // the tests expect a record whose last source is removed to fall back to STUB.
            dose.CompletenessStateInterface.CompletenessState = CompletenessStateType.COMPLETE;
            patient.AddObject(dose);
            model.AddDose(dose);
            // This mapping is what Print reads back through GetSourceObjects for this path.
            model.AddSourceObject(source.Source, dose);
            plan.AddDose(dose);

            Print(model, source.Source);

            Console.WriteLine($"Removing the source {source.Source}");
            // This is the dose's only source, so the tests expect the dose to leave the model's
            // doses and the lookup for this path to give null.
            dose.DataSourceInfoInterface.RemoveSource(source);

            Print(model, source.Source);
        }

        private static void Print(IDataModel _model, string _path)
        {
            Console.WriteLine($"  patients: {string.Join(", ", Names(_model.GetPatients()))}");
            Console.WriteLine($"  plans: {_model.GetPlans().Count}, doses: {_model.GetDoses().Count}");
            HashSet<object> loaded = _model.GetSourceObjects(_path);
            // GetSourceObjects gives null, not an empty set, for a path with no records, so null
            // is printed as 0.
            Console.WriteLine($"  records loaded from {_path}: {(loaded == null ? 0 : loaded.Count)}");
            foreach (IPatient patient in _model.GetPatients())
                Console.WriteLine($"  complete records of {patient.ID}: {new List<IObjectCommon>(patient.GetCompleteObjects()).Count}");
        }

        private static IEnumerable<string> Names(IEnumerable<IPatient> _patients)
        {
            foreach (IPatient patient in _patients)
                yield return $"{patient.ID} ({patient.Name})";
        }
    }
}
