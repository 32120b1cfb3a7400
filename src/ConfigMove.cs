/*
 * Migrates the media folder under the user's Documents gazespeaker directory. It renames the
 * existing media tree to myMedia, recreates media with the known subfolders, moves each listed
 * file back into media, and removes subfolders left empty in myMedia. The two static arrays drive
 * the whole job: _dirs lists the folders to create and later prune, and _files lists the relative
 * paths of the files to pull back, so anything not listed stays behind in myMedia. CheckMove is
 * the only entry point; it logs failures instead of throwing them, and it returns early once
 * mymedia exists, so a finished migration is not repeated.
 */
using log4net;
using System;
using System.Reflection;
using System.IO;

namespace GazeSpeaker
{
	/// <summary>
	/// Holds no instance state, only the two path lists and the logger, so CheckMove is called
	/// directly, as GazeConfig.Load does before it reads any configuration.
	/// </summary>
	public static class ConfigMove
	{
		/// <summary>
		/// Logger named after ConfigMove; every progress message and the final error go through it,
		/// at Info or Error level.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Relative folder paths under media, written with Windows backslash separators. Each one
		/// is created in the new media tree and later checked for emptiness in myMedia. Parents
		/// appear before their subfolders, but creation does not depend on that, since
		/// Directory.CreateDirectory builds missing parents on its own.
		/// </summary>
		private static string[] _dirs = {
			"Albums",
			"Balls",
			"Books",
			"Children books",
			"images",
			"Objects",
			"Spiderman",
			"videos",
			"Albums\\Australia",
			"Albums\\Gallic",
			"Albums\\Holland",
			"Albums\\Italia",
			"Albums\\Mexico",
			"Albums\\Spain",
			"Albums\\Turkey",
			"Albums\\Zoom",
			"images\\Albums",
			"images\\books",
			"images\\control",
			"images\\default",
			"images\\maps",
			"images\\System",
			"images\\Web"
		};
		/// <summary>
		/// Relative paths of the files to bring back from myMedia into media; every entry lies
		/// inside a folder listed in _dirs. A file in myMedia whose path is not in this list is
		/// neither moved nor deleted, so it remains in myMedia after the migration.
		/// </summary>
		private static string[] _files = {
			"Albums\\Australia\\image.jpg",
			"Albums\\Australia\\image1.jpg",
			"Albums\\Australia\\image2.jpg",
			"Albums\\Australia\\image3.jpg",
			"Albums\\Australia\\image4.jpg",
			"Albums\\Australia\\image5.jpg",
			"Albums\\Gallic\\imag0004.JPG",
			"Albums\\Gallic\\imag0010.JPG",
			"Albums\\Gallic\\imag0021.JPG",
			"Albums\\Gallic\\imag0023.JPG",
			"Albums\\Gallic\\imag0025.JPG",
			"Albums\\Holland\\P1987-05-K005.jpg",
			"Albums\\Holland\\P1987-05-K006.jpg",
			"Albums\\Holland\\P1987-05-K009.jpg",
			"Albums\\Italia\\P1985-04-K003.jpg",
			"Albums\\Italia\\P1985-04-K011.jpg",
			"Albums\\Italia\\P1985-04-K012.jpg",
			"Albums\\Italia\\P1985-04-K017.jpg",
			"Albums\\Italia\\P1985-04-K021.jpg",
			"Albums\\Italia\\P1985-04-K024.jpg",
			"Albums\\Mexico\\P1988-08-K006.jpg",
			"Albums\\Mexico\\P1988-08-K013.jpg",
			"Albums\\Mexico\\P1988-08-K017.jpg",
			"Albums\\Mexico\\P1988-08-K037.jpg",
			"Albums\\Spain\\P1985-09-K002.jpg",
			"Albums\\Spain\\P1985-09-K007.jpg",
			"Albums\\Spain\\P1985-09-K011.jpg",
			"Albums\\Spain\\P1985-09-K014.jpg",
			"Albums\\Spain\\P1985-09-K020.jpg",
			"Albums\\Spain\\P1985-09-K028.jpg",
			"Albums\\Turkey\\10.jpg",
			"Albums\\Turkey\\13.jpg",
			"Albums\\Turkey\\14.jpg",
			"Albums\\Turkey\\16.jpg",
			"Albums\\Turkey\\22.jpg",
			"Albums\\Zoom\\aiguille.JPG",
			"Albums\\Zoom\\giverny.JPG",
			"Albums\\Zoom\\mont-blanc.JPG",
			"Balls\\ball0.png",
			"Balls\\ball1.png",
			"Balls\\ball2.png",
			"Balls\\ball3.png",
			"Balls\\ball4.png",
			"Balls\\ball5.png",
			"Books\\Croc Blanc.html",
			"Books\\Grimms Fairy Tales.pdf",
			"Books\\Huckleberry Finn.html",
			"Books\\Romeo and Juliet.html",
			"Books\\Siddhartha.epub",
			"Books\\Tom Sawyer.html",
			"Children books\\Asterix Corse.jpg",
			"Children books\\Martine camping.jpg",
			"Children books\\Martine moineau.jpg",
			"images\\Albums\\australia.jpg",
			"images\\Albums\\continent_1.png",
			"images\\Albums\\holland.jpg",
			"images\\Albums\\Italy.png",
			"images\\Albums\\mont blanc.jpg",
			"images\\Albums\\spain.jpg",
			"images\\Albums\\turkey.jpg",
			"images\\books\\Jack London.jpg",
			"images\\books\\Mark Twain.jpg",
			"images\\books\\shakespeare.jpg",
			"images\\books\\spider1.gif",
			"images\\control\\bulb_off.png",
			"images\\control\\bulb_on.png",
			"images\\control\\call.png",
			"images\\control\\radio_off.png",
			"images\\control\\radio_on.png",
			"images\\control\\TV_off.png",
			"images\\control\\TV_on.png",
			"images\\default\\(vegetable) garden.png",
			"images\\default\\accordeon.png",
			"images\\default\\afternoon.png",
			"images\\default\\airliner.png",
			"images\\default\\airports.png",
			"images\\default\\animal.png",
			"images\\default\\apple tree.png",
			"images\\default\\apple_1.png",
			"images\\default\\arc triomphe.jpg",
			"images\\default\\arm.png",
			"images\\default\\back.png",
			"images\\default\\bad.png",
			"images\\default\\bee.png",
			"images\\default\\bell tower.png",
			"images\\default\\belly.png",
			"images\\default\\berlin.jpg",
			"images\\default\\bird.png",
			"images\\default\\birds_2.png",
			"images\\default\\black cat_1.png",
			"images\\default\\blackberry.png",
			"images\\default\\body massage.png",
			"images\\default\\body.png",
			"images\\default\\books.png",
			"images\\default\\brother.png",
			"images\\default\\calculator.png",
			"images\\default\\car.png",
			"images\\default\\castle.png",
			"images\\default\\castle_3.png",
			"images\\default\\cat_3.png",
			"images\\default\\chateau versailles.jpg",
			"images\\default\\childhood.png",
			"images\\default\\China.png",
			"images\\default\\Chinese Wall.png",
			"images\\default\\cities_1.png",
			"images\\default\\city.png",
			"images\\default\\clock-watch_6.png",
			"images\\default\\cloudy_1.png",
			"images\\default\\cold_3.png",
			"images\\default\\compass.png",
			"images\\default\\continent.png",
			"images\\default\\continent_1.png",
			"images\\default\\continent_2.png",
			"images\\default\\continent_3.png",
			"images\\default\\continent_4.png",
			"images\\default\\countryside.png",
			"images\\default\\countryside_1.png",
			"images\\default\\desert.png",
			"images\\default\\doctor_3.png",
			"images\\default\\dog_1.png",
			"images\\default\\dome jerusalem.jpg",
			"images\\default\\donkey.png",
			"images\\default\\dragonfly.png",
			"images\\default\\dubai.jpg",
			"images\\default\\eagle.png",
			"images\\default\\ear.png",
			"images\\default\\eat.png",
			"images\\default\\eiffel tower.jpg",
			"images\\default\\Eiffel Tower.png",
			"images\\default\\elephant.png",
			"images\\default\\everest.jpg",
			"images\\default\\eyes.png",
			"images\\default\\father.png",
			"images\\default\\fig tree.png",
			"images\\default\\fig.png",
			"images\\default\\film.png",
			"images\\default\\fine.png",
			"images\\default\\firenze.jpg",
			"images\\default\\fish tank_1.png",
			"images\\default\\fishbowl.png",
			"images\\default\\fish_9.png",
			"images\\default\\flowers_1.png",
			"images\\default\\flute.png",
			"images\\default\\fly.png",
			"images\\default\\foot.png",
			"images\\default\\forest.png",
			"images\\default\\France.png",
			"images\\default\\frog_1.png",
			"images\\default\\front body.png",
			"images\\default\\fruits.png",
			"images\\default\\fuji.jpg",
			"images\\default\\garden.png",
			"images\\default\\Germany.png",
			"images\\default\\giraffe.png",
			"images\\default\\glass of water.png",
			"images\\default\\good afternoon.png",
			"images\\default\\good day.png",
			"images\\default\\good night.png",
			"images\\default\\goodbye.png",
			"images\\default\\Grand Canyon.jpg",
			"images\\default\\grass_1.png",
			"images\\default\\grids.png",
			"images\\default\\group of people.png",
			"images\\default\\guitar.png",
			"images\\default\\hand.png",
			"images\\default\\happy.png",
			"images\\default\\harp.png",
			"images\\default\\he.png",
			"images\\default\\head.png",
			"images\\default\\hear music.png",
			"images\\default\\hello.png",
			"images\\default\\highway.png",
			"images\\default\\Holland.png",
			"images\\default\\Hong_Kong.jpeg",
			"images\\default\\horse.png",
			"images\\default\\hot_4.png",
			"images\\default\\house.png",
			"images\\default\\how are you.png",
			"images\\default\\how are you_1.png",
			"images\\default\\how is the weather.png",
			"images\\default\\how many.png",
			"images\\default\\how many_1.png",
			"images\\default\\how many_2.png",
			"images\\default\\how much.png",
			"images\\default\\how old are you.png",
			"images\\default\\how_2.png",
			"images\\default\\hungry.png",
			"images\\default\\I don't know.png",
			"images\\default\\illustrated children's book series.png",
			"images\\default\\insect.png",
			"images\\default\\Israel.png",
			"images\\default\\istambul.jpg",
			"images\\default\\Italy.png",
			"images\\default\\Japan.png",
			"images\\default\\keyB.png",
			"images\\default\\keyW.png",
			"images\\default\\kilimanjaro.jpg",
			"images\\default\\kitchen_2.png",
			"images\\default\\kiwi.png",
			"images\\default\\lake titicaca.jpg",
			"images\\default\\leg.png",
			"images\\default\\lion.png",
			"images\\default\\Loarre castle.png",
			"images\\default\\london.png",
			"images\\default\\magazine.png",
			"images\\default\\magnifying glass.png",
			"images\\default\\MailReply.png",
			"images\\default\\man.png",
			"images\\default\\manhattan.jpg",
			"images\\default\\man_1.png",
			"images\\default\\map_2.png",
			"images\\default\\massage_1.png",
			"images\\default\\me_1.png",
			"images\\default\\mont blanc.jpg",
			"images\\default\\mont saint michel.jpg",
			"images\\default\\morning.png",
			"images\\default\\moscow.jpg",
			"images\\default\\mother.png",
			"images\\default\\mount elbert.jpg",
			"images\\default\\mount.png",
			"images\\default\\mountain range_1.png",
			"images\\default\\mountain_1.png",
			"images\\default\\mount_1.png",
			"images\\default\\mouse_2.png",
			"images\\default\\mouth.png",
			"images\\default\\neck.png",
			"images\\default\\new-york.png",
			"images\\default\\nice.png",
			"images\\default\\night.png",
			"images\\default\\nose.png",
			"images\\default\\no_1.png",
			"images\\default\\ok.png",
			"images\\default\\olive tree.png",
			"images\\default\\orange.png",
			"images\\default\\pain.png",
			"images\\default\\palenque.jpg",
			"images\\default\\palm tree.png",
			"images\\default\\paris.png",
			"images\\default\\petrol station.png",
			"images\\default\\piano.png",
			"images\\default\\pigeon_1.png",
			"images\\default\\pine tree.png",
			"images\\default\\pineapple_1.png",
			"images\\default\\pinecone.png",
			"images\\default\\place.png",
			"images\\default\\Portugal.png",
			"images\\default\\psychologist.png",
			"images\\default\\pyramids.jpg",
			"images\\default\\rabbit.png",
			"images\\default\\rainbow.png",
			"images\\default\\raspberry.png",
			"images\\default\\rested.png",
			"images\\default\\river.png",
			"images\\default\\road_1.png",
			"images\\default\\rome.jpg",
			"images\\default\\room_5.png",
			"images\\default\\rose_1.png",
			"images\\default\\Russia.png",
			"images\\default\\sad.png",
			"images\\default\\sea.png",
			"images\\default\\shanghai.png",
			"images\\default\\shark.png",
			"images\\default\\she.png",
			"images\\default\\singapore.jpg",
			"images\\default\\sister.png",
			"images\\default\\snake.png",
			"images\\default\\Spain.png",
			"images\\default\\speak on the phone.png",
			"images\\default\\sport activities trainer.png",
			"images\\default\\squirrel.png",
			"images\\default\\stop.png",
			"images\\default\\strawberry.png",
			"images\\default\\street.png",
			"images\\default\\sydney.jpg",
			"images\\default\\taj mahal.jpg",
			"images\\default\\Taj Mahal.png",
			"images\\default\\teeth.png",
			"images\\default\\tel aviv.JPG",
			"images\\default\\teotihuacan.jpg",
			"images\\default\\thanks.png",
			"images\\default\\thirsty.png",
			"images\\default\\thunder.png",
			"images\\default\\thunder_1.png",
			"images\\default\\thunder_2.png",
			"images\\default\\time.png",
			"images\\default\\tired.png",
			"images\\default\\to be able to.png",
			"images\\default\\to be.png",
			"images\\default\\to drink.png",
			"images\\default\\to dry up.png",
			"images\\default\\to eat.png",
			"images\\default\\to eat_1.png",
			"images\\default\\to go_5.png",
			"images\\default\\to have_4.png",
			"images\\default\\to like.png",
			"images\\default\\to listen_2.png",
			"images\\default\\to look over_1.png",
			"images\\default\\to rain_1.png",
			"images\\default\\to rest.png",
			"images\\default\\to say_1.png",
			"images\\default\\to sleep.png",
			"images\\default\\to sleep_2.png",
			"images\\default\\to snow_1.png",
			"images\\default\\to speak.png",
			"images\\default\\to walk_1.png",
			"images\\default\\to walk_2.png",
			"images\\default\\to want.png",
			"images\\default\\to wash up the hands.png",
			"images\\default\\toilet_6.png",
			"images\\default\\tokyo.png",
			"images\\default\\tortoise_1.png",
			"images\\default\\tower.png",
			"images\\default\\towns_1.png",
			"images\\default\\town_1.png",
			"images\\default\\train station.png",
			"images\\default\\train.png",
			"images\\default\\trumpet.png",
			"images\\default\\United Kingdom.png",
			"images\\default\\United States of America.png",
			"images\\default\\US.png",
			"images\\default\\village.png",
			"images\\default\\vine.png",
			"images\\default\\violin.png",
			"images\\default\\warm_4.png",
			"images\\default\\wash hair_1.png",
			"images\\default\\Water tower.png",
			"images\\default\\we.png",
			"images\\default\\Westminster-Abbey.JPG",
			"images\\default\\wet_3.png",
			"images\\default\\when.png",
			"images\\default\\where do you live.png",
			"images\\default\\where.png",
			"images\\default\\who is he_1.png",
			"images\\default\\who.png",
			"images\\default\\why.png",
			"images\\default\\wind_2.png",
			"images\\default\\woman teacher.png",
			"images\\default\\woman.png",
			"images\\default\\worm_1.png",
			"images\\default\\xylophone.png",
			"images\\default\\yes.png",
			"images\\default\\you_1.png",
			"images\\maps\\arc triomphe.jpg",
			"images\\maps\\bell tower.png",
			"images\\maps\\berlin.jpg",
			"images\\maps\\castle.png",
			"images\\maps\\castle_3.png",
			"images\\maps\\chateau versailles.jpg",
			"images\\maps\\Chinese Wall.png",
			"images\\maps\\cities_1.png",
			"images\\maps\\compass.png",
			"images\\maps\\continent.png",
			"images\\maps\\continent_1.png",
			"images\\maps\\continent_2.png",
			"images\\maps\\continent_3.png",
			"images\\maps\\continent_4.png",
			"images\\maps\\countryside.png",
			"images\\maps\\countryside_1.png",
			"images\\maps\\dome jerusalem.jpg",
			"images\\maps\\dubai.jpg",
			"images\\maps\\eiffel tower.jpg",
			"images\\maps\\Eiffel Tower.png",
			"images\\maps\\everest.jpg",
			"images\\maps\\firenze.jpg",
			"images\\maps\\France.png",
			"images\\maps\\fuji.jpg",
			"images\\maps\\Germany.png",
			"images\\maps\\Grand Canyon.jpg",
			"images\\maps\\Hong_Kong.jpeg",
			"images\\maps\\istambul.jpg",
			"images\\maps\\Italy.png",
			"images\\maps\\Japan.png",
			"images\\maps\\kilimanjaro.jpg",
			"images\\maps\\lake titicaca.jpg",
			"images\\maps\\Loarre castle.png",
			"images\\maps\\london.png",
			"images\\maps\\magnifying glass.png",
			"images\\maps\\manhattan.jpg",
			"images\\maps\\map_2.png",
			"images\\maps\\mont blanc.jpg",
			"images\\maps\\mont saint michel.jpg",
			"images\\maps\\moscow.jpg",
			"images\\maps\\mount elbert.jpg",
			"images\\maps\\mount.png",
			"images\\maps\\mountain range_1.png",
			"images\\maps\\mount_1.png",
			"images\\maps\\new-york.png",
			"images\\maps\\palenque.jpg",
			"images\\maps\\paris.png",
			"images\\maps\\pyramids.jpg",
			"images\\maps\\river.png",
			"images\\maps\\rome.jpg",
			"images\\maps\\shanghai.png",
			"images\\maps\\singapore.jpg",
			"images\\maps\\sydney.jpg",
			"images\\maps\\taj mahal.jpg",
			"images\\maps\\Taj Mahal.png",
			"images\\maps\\tel aviv.JPG",
			"images\\maps\\teotihuacan.jpg",
			"images\\maps\\tokyo.png",
			"images\\maps\\tower.png",
			"images\\maps\\towns_1.png",
			"images\\maps\\town_1.png",
			"images\\maps\\United Kingdom.png",
			"images\\maps\\United States of America.png",
			"images\\maps\\village.png",
			"images\\maps\\Water tower.png",
			"images\\maps\\Westminster-Abbey.JPG",
			"images\\System\\album.png",
			"images\\System\\books.png",
			"images\\System\\bulb_on.png",
			"images\\System\\calculator.png",
			"images\\System\\cd.png",
			"images\\System\\directory.png",
			"images\\System\\Down.png",
			"images\\System\\enter.png",
			"images\\System\\erase.png",
			"images\\System\\grids.png",
			"images\\System\\gridsL1.png",
			"images\\System\\gridsL2.png",
			"images\\System\\gridsL3.png",
			"images\\System\\gridsL4.png",
			"images\\System\\internet.png",
			"images\\System\\languages.png",
			"images\\System\\Last.png",
			"images\\System\\mailbox.png",
			"images\\System\\MailReply.png",
			"images\\System\\Map.png",
			"images\\System\\new-york.png",
			"images\\System\\NewMail.png",
			"images\\System\\next.png",
			"images\\System\\NextTransparent.png",
			"images\\System\\no.png",
			"images\\System\\notebook.png",
			"images\\System\\Notes.png",
			"images\\System\\PgDn.png",
			"images\\System\\PgUp.png",
			"images\\System\\piano.png",
			"images\\System\\prec.png",
			"images\\System\\Previous.png",
			"images\\System\\PreviousTransparent.png",
			"images\\System\\ReturnTransparent.png",
			"images\\System\\run.png",
			"images\\System\\SizeDecr.png",
			"images\\System\\SizeIncr.png",
			"images\\System\\Start.png",
			"images\\System\\stop.png",
			"images\\System\\Switch.png",
			"images\\System\\switchclick.png",
			"images\\System\\transparent.png",
			"images\\System\\Up.png",
			"images\\System\\video.png",
			"images\\System\\VideoNext.png",
			"images\\System\\VideoPause.png",
			"images\\System\\VideoPrce.png",
			"images\\System\\VideoPrec.png",
			"images\\System\\VolDecr.png",
			"images\\System\\VolIncr.png",
			"images\\System\\websites.png",
			"images\\System\\yes.png",
			"images\\System\\ZoomLess.png",
			"images\\System\\ZoomMore.png",
			"images\\Web\\amazon.png",
			"images\\Web\\BBC.png",
			"images\\Web\\CNN.png",
			"images\\Web\\DIEWELT.png",
			"images\\Web\\google.png",
			"images\\Web\\LEFIGARO.png",
			"images\\Web\\NYT.png",
			"images\\Web\\weather.png",
			"images\\Web\\wikipedia.png",
			"Objects\\Butterfly.png",
			"Objects\\Cat.png",
			"Objects\\Dino.png",
			"Objects\\duck.png",
			"Objects\\ladybug.png",
			"Objects\\Mouse.png",
			"Spiderman\\spider0.gif",
			"Spiderman\\spider1.gif",
			"Spiderman\\spider2.gif",
			"Spiderman\\spider3.gif",
			"Spiderman\\spider4.gif",
			"videos\\Eye Tribe 240p.mp4",
			"videos\\Tobii 240p.mp4"
		};
		/// <summary>
		/// Runs the migration in four steps that must stay in this order: rename media to myMedia,
		/// recreate media and its subfolders, move or delete each listed file, then prune empty
		/// folders in myMedia. The folders are created first because File.Move does not create a
		/// missing destination directory. Each per-item step has its own empty catch, so one locked
		/// or missing item is skipped and the loop goes on; only errors outside those blocks reach
		/// the outer catch.
		/// </summary>
		public static void CheckMove()
		{
			try
			{
				// Base folder, built the same way as GazeConfig's master data directory; Windows
				// path APIs accept these forward slashes mixed with the backslashes in the lists.
				string myPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/gazespeaker/";
				// check if media exists
				if (Directory.Exists(myPath + "mymedia") == true)
					return;
				// Reached only when no mymedia folder exists; Windows ignores path case, so the
				// myMedia folder made by the rename below makes every later call return before
				// this point.
				log.Info("moving media directories");
				// Without a media folder there is nothing to migrate, so the method returns
				// without creating myMedia, and the same check runs again on the next call.
				if (!Directory.Exists(myPath + "media")) {
					log.Info("ERROR: media directory not found - move cancelled");
					return;
				}
				// Renames the whole existing media tree in one step; the mymedia check above
				// ensures the destination does not exist yet, which Directory.Move requires.
				Directory.Move(myPath + "media", myPath + "myMedia");
				log.Info("created directory: mymedia");
				// The rename leaves no media folder behind, so a fresh empty one is made here to
				// receive the listed subfolders and files.
				if (!Directory.Exists(myPath + "media"))
					Directory.CreateDirectory(myPath + "media");
				log.Info("created directory: media");
				// create directories
				foreach (string s in _dirs) {
					// Each folder gets its own try, so one failure does not stop the rest.
					// Example: s = Albums\Australia gives p =
					// Documents/gazespeaker/media/Albums\Australia.
					try {
						string p = myPath + "media/" + s;
						// Folders that already exist are left as they are and not logged.
						if (Directory.Exists(p) == false) {
							log.Info("create directory: " + p);
							Directory.CreateDirectory(p);
						}
					} catch {
					}
				}
				// move files
				foreach (string s in _files) {
					try {
						// The same relative path resolved in both trees: the renamed copy in
						// myMedia and the target in the recreated media.
						string myMediaFile = myPath + "myMedia/" + s;
						string mediaFile = myPath + "media/" + s;
						// Only listed files that actually exist in myMedia are handled; listed
						// paths missing there are skipped without a log entry.
						if (File.Exists(myMediaFile) == true) {
							// When media has no such file yet, the myMedia copy is moved across,
							// which takes it out of myMedia. File.Move throws when the target
							// exists, hence this check.
							if (File.Exists(mediaFile) == false) {
								try {
									File.Move(myMediaFile, mediaFile);
									log.Info("moved file: " + myMediaFile);
								} catch {
								}
							} else {
								// When media already holds the file, the myMedia copy is deleted
								// instead, so either branch removes the listed file from myMedia
								// unless the move or delete throws and is swallowed.
								try {
									File.Delete(myMediaFile);
									log.Info("deleted file: " + myMediaFile);
								} catch {
								}
							}
						}
					} catch {
					}
				}
				// remove empty directories - images should remain the way it is
				foreach (string s in _dirs) {
					// Pruning step; each folder is tried on its own and any error is dropped.
					try {
						string p = myPath + "myMedia/" + s;
						// Only the exact top-level string images is skipped; its subfolders such
						// as images\default are still checked and removed when empty.
						if (s != "images" && Directory.Exists(p) == true) {
							DirectoryInfo di = new DirectoryInfo(p);
							// GetFileSystemInfos counts files and subfolders alike, so a folder is
							// empty only with neither. Because a parent such as Albums comes
							// before its subfolders in _dirs, it is tested while they still exist
							// and is kept even if they are removed afterwards.
							if (di.GetFileSystemInfos().Length == 0) {
								try {
									// Non-recursive delete, reached only for a folder with no
									// entries, so files left in myMedia are never removed here.
									Directory.Delete(p);
									log.Info("removed empty directory: " + s);
								} catch {
								}
							}
						}
					} catch {
					}
				}
			}
			catch (Exception e) {
				// Catches failures outside the per-item blocks, such as the rename, so a caller
				// like GazeConfig.Load gets no exception from the migration.
				log.Error("move", e);
			}
		}
	}
}
