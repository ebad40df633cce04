/*
 * Runs two end-to-end checks on a booted world. After a save to slot 1, the save dialog's slot
 * labels must be "Game 1" to "Game 3" and slot "Game 2" must show the save time in local clock
 * time. Separately, the news link and the contact link must match the expected URLs, with the
 * contact form chosen by the user's age.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The MyClasses helpers as the save dialog and the web links use them.</summary>
    public class MyClassesTests
    {
        [Fact]
        public void SaveDialogLabelsSlotsFromTheTableAndShowsTheSaveTimeInLocalTime()
        {
            World.Boot();
            AccountTests.ToGame();
            // Subtracts one second because the dialog shows whole seconds, so the parsed time can
            // fall just below the real save moment.
            var before = DateTime.Now.AddSeconds(-1);
            bool? ok = null;
            AccountManager.Instance.SaveGame(1, r => ok = r);
            World.RunUntil(() => ok == true, 5, "save");
            UnityEngine.Object.FindObjectOfType<PlayGameScene>().SaveAndCloseWhenCompleted();
            Engine.Frame();

            // Sorting by label makes index 1 the "Game 2" button, which is the one for slot 1
            // saved above.
            var slots = UnityEngine.Object.FindObjectsOfType<ButtonSaveSlot>().OrderBy(s => s.mTxtGame.text).ToArray();
            Assert.Equal(new[] { "Game 1", "Game 2", "Game 3" }, slots.Select(s => s.mTxtGame.text));
            // Parses with a day-first format in the invariant culture. Because the parsed time is
            // compared with DateTime.Now, a UTC display would fail outside UTC.
            var shown = DateTime.ParseExact(slots[1].mTxtDate.text, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(shown, before, DateTime.Now);
        }

        [Fact]
        public void WebLinksComeFromTheShippedUrlTableWithTheUnderAgeContactFormBelow13()
        {
            World.Boot();
            var web = UnityEngine.Object.FindObjectOfType<WebviewManager>();
            Assert.Equal("https://news.example/en-gb/check", web.LinkCheckNews);
            // Age 12 sits just under the boundary and gets the under-13 form. Ages 13 and -1 both
            // get the plain form.
            foreach (var (age, form) in new[] { (-1, "contact"), (12, "contact-under-13"), (13, "contact") })
            {
                AccountManager.Instance.UserAge = age;
                Assert.Equal("https://support.example/en-gb/" + form, web.LinkContact);
            }
        }
    }
}
