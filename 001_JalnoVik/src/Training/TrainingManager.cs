/*
 * Keeps a training ID. FinishTraining stores the given result, calls the result popup method, and
 * fills a BsonDocument with the action, an empty unit ID, the training ID and the result.
 */
using UnityEngine;
using MongoDB.Bson;

namespace JalnoVik.Training
{
    public class TrainingManager
    {
        public string trainingID;
        private int trainingResult;

        public void FinishTraining(int trainingResult)
        {
            this.trainingResult = trainingResult;
            ShowTrainingResultPopup();

            BsonDocument parameters = new BsonDocument();
            parameters["Action"] = "TrainUnit";
            parameters["UnitID"] = string.Empty;
            parameters["TrainingID"] = trainingID;
            parameters["TrainingResult"] = trainingResult;
        }

        private void ShowTrainingResultPopup()
        {
        }

        private void TrainingDataCallback(BsonDocument data)
        {
        }
    }
}
