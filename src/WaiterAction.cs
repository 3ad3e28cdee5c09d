/*
 * Models an action with a variable number of input slots that fires once every slot has been
 * triggered. When the last slot arrives, Triggered walks each slot's incoming connections, snaps
 * PositionAction tool objects to their target pose and collects each source's spent, recognition
 * and penalty times. It then combines them, fires the first output and resets the slots.
 * InputEnded builds or trims the slots from the count typed in inputCount and resizes the panel.
 * Serialization stores the slot count and taktTime, and a nonzero restored count sends Start
 * through InputEnded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class WaiterAction : ActionObject, ISerializable {
    public InputField inputCount;
    public GameObject inputParent;
    public GameObject inputPrefab;
    public InputField taktTimeInput;

    private List<GameObject> inputs;
    /// <summary>
    /// Maps each slot object's name to whether it has been triggered since the last Reset.
    /// </summary>
    private Dictionary<string, bool> inputStatus;
    /// <summary>
    /// Nonzero only after deserialization; Start uses it to choose the rebuild path instead of
    /// creating empty collections.
    /// </summary>
    internal int savedInputCount;

    private void Awake() {
        action = GetType().Name;
    }

    public override void Start() {
        // With a saved count, InputEnded creates the collections and slots from the field text;
        // this branch does not call base.Start.
        if (savedInputCount != 0)
        {
            InputEnded();
        }
        else {
            base.Start();
            inputs = new List<GameObject>();
            inputStatus = new Dictionary<string, bool>();
        }
    }
    private void Update()
    {
        base.Update();
    }

    public override void Triggered(string id) {
        base.Triggered(id);
        // The indexer adds the id if it is not yet a key, so an unknown id becomes an extra entry
        // already marked triggered.
        inputStatus[id] = true;
        // Proceeds only when no slot is still false; an empty dictionary also passes.
        if (inputStatus.Where(i => !i.Value).Count() == 0) {
            List<float> sums = new List<float>();
            List<float> recognitions = new List<float>();
            List<float> penalties = new List<float>();
            // Get Cycle time required so tool can move to the target
            foreach (var input in inputs) {
                // An exception while reading one slot's connections is swallowed, so that slot
                // just adds no times.
                try {
                    var connections = Controller.Instance.GetConnectionsByEndPointId(input.name);
                    foreach (var c in connections) {
                        var fromObject = Controller.Instance.GetActionByInOut(c.fromId);
                        // Tool sources get their manipulator object moved to the target position
                        // and rotation before their times are read.
                        if (fromObject is PositionAction tool) {
                            var manipulatorGO = tool.GetInputGO();
                            if (manipulatorGO) {
                                manipulatorGO.transform.localPosition = tool.targetPosition;
                                manipulatorGO.transform.localEulerAngles = tool.targetRotation;
                            }
                        }

                        sums.Add(fromObject.spentTimeOnAction);
                        recognitions.Add(fromObject.recognitionTimeOnAction);
                        penalties.Add(fromObject.penaltyTime);
                    }
                }
                catch (Exception) {
                }
            }

            // If any source output has several connections, the times are added, otherwise the
            // longest wins: sources taking 3 and 5 give 8 or 5.
            if (sumAllAction()) {
                spentTimeOnAction = sums.Sum();
            } else {
                spentTimeOnAction = sums.Max();
            }

            // Recognition and penalty times are always totals, whatever sumAllAction returns.
            recognitionTimeOnAction = recognitions.Sum();
            penaltyTime = penalties.Sum();

            // The output fires before Reset, so it carries the times computed here; Reset then
            // sets every slot back to false.
            TriggerOutput(outPuts[0].name);
            Reset();
        }
    }

    /// <summary>
    /// Brings the number of input slots to the count typed in inputCount. Text that is not a number
    /// leaves the slots as they are and shows their count again.
    /// </summary>
    public void InputEnded() {
        // Covers the deserialized path, where Start has not created the collections.
        if (inputs == null) {
            inputs = new List<GameObject>();
            inputStatus = new Dictionary<string, bool>();
        }
        if (!int.TryParse(inputCount.text, out _)) {
            inputCount.text = inputs.Count.ToString();
            return;
        }

        // 1, remove old
        if (inputs.Count != int.Parse(inputCount.text)) {
            // Counts down from the last slot, so typing 2 with 4 slots removes indices 3 and then
            // 2.
            for (var i = inputs.Count - 1; i > int.Parse(inputCount.text) - 1; i--) {
                inputStatus.Remove(inputs[i].name);
                RemoveInput(inputs[i].name);
            }

            // 2, add new
            for (var i = inputs.Count; i < int.Parse(inputCount.text); i++) {
                var input = Instantiate(inputPrefab, inputParent.transform);
                inputs.Add(input);
                AddInput(input);

                inputStatus.Add(input.name, false);
            }
        }

        // 3, update height
        var posY = inputParent.GetComponent<RectTransform>().localPosition.y;
        var posZ = inputParent.GetComponent<RectTransform>().localPosition.z;
        // Pins the slot container to x = -115 while keeping its current y and z.
        inputParent.GetComponent<RectTransform>().localPosition = new Vector3(-115f, posY, posZ);

        // Height is 100 plus 55 per slot, never below 200: 2 slots give 210, 1 slot gives 155
        // raised to 200.
        GetComponent<RectTransform>().sizeDelta = new Vector2(200f, Mathf.Max(200, 100 + inputs.Count * 55));
        originalHeight = (transform as RectTransform).sizeDelta.y;

        // inPuts is set before SaveOrigInPos so the saved positions include the new slots.
        inPuts = inputs;
        SaveOrigInPos();
    }

    /// <summary>
    /// Returns true as soon as one source's first output has more than one connection found by its
    /// name; otherwise false, including when there are no inputs.
    /// </summary>
    public bool sumAllAction() {
        foreach (var input in inPuts) {
            var connections = Controller.Instance.GetConnectionsByEndPointId(input.name);
            foreach (var connection in connections) {
                var fromObject = Controller.Instance.GetActionByInOut(connection.fromId);

                if (Controller.Instance.GetConnectionsByEndPointId(fromObject.outPuts[0].name).Count() > 1)
                    return true;
            }
        }

        return false;
    }

    public void RefreshTargetDisplay() {
        // Shows taktTime with two decimals in the current culture, e.g. 12.5 as 12.50.
        taktTimeInput.text = taktTime.ToString("F2");
    }

    public void onTaktTimeChanged(string value) {
        try {
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            var numberformat = currentCulture.NumberFormat;
            // Both comma and dot are turned into the culture's currency decimal separator, so
            // either can be typed.
            taktTimeInput.text = taktTimeInput.text.Replace(',', numberformat.CurrencyDecimalSeparator[0]);
            taktTimeInput.text = taktTimeInput.text.Replace('.', numberformat.CurrencyDecimalSeparator[0]);
            // Parsing uses the current culture; a failure goes to the catch, which restores the
            // last accepted taktTime text.
            var newTaktTime = Convert.ToSingle(taktTimeInput.text, currentCulture);
            taktTimeInput.text = newTaktTime.ToString("F2");
            // taktTime is the value read from the rewritten field text, as shown.
            taktTime = newTaktTime;
        }
        catch (Exception e) {
            Debug.LogWarning("not parsable number(?) in holdTime inputfield!");
            taktTimeInput.text = taktTime.ToString("F2");
        }
    }

    public override void Reset() {
        base.Reset();
        // Keys are copied to a list first so the dictionary is not changed while its own key
        // collection is being enumerated.
        foreach (var key in inputStatus.Keys.ToList()) inputStatus[key] = false;
    }

    #region Serializable
    /// <summary>
    /// taktTime is read only when such an entry exists, so stored data without it keeps the
    /// default.
    /// </summary>
    public WaiterAction(SerializationInfo info, StreamingContext context) : base(info, context) {
        savedInputCount = info.GetInt32("inputCount");

        var enumerator = info.GetEnumerator();
        while (enumerator.MoveNext()) {
            var entry = enumerator.Current;
            if (entry.Name == "taktTime")
                taktTime = (float)info.GetValue("taktTime", typeof(float));
        }
    }
    /// <summary>
    /// Declared with new, so it hides the base method instead of overriding it; writes the live
    /// slot count and taktTime after the base fields.
    /// </summary>
    public new void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);

        info.AddValue("inputCount", inputs.Count);
        info.AddValue("taktTime", taktTime);
    }
    #endregion
}
