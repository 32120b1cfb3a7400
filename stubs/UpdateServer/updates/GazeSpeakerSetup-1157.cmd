@echo off
rem Stand-in for the GazeSpeaker installer named by stubs/UpdateServer/updates/version.xml.
rem The program downloads it, starts it and exits (code 110); it only says what it is.
echo This is the stand-in GazeSpeaker 1.5.7 installer from stubs/UpdateServer.
echo Nothing is installed; GazeSpeaker has closed to let an installer run.
pause
